/*
 * Plays a one-shot pop-up animation on its own GameObject using a HOTween sequence, and destroys
 * the object when the sequence completes, so each instance can run Animate only once.
 */
using UnityEngine;
using PriveLio;

public class TextEffect : MonoBehaviour {
   public TextEffect(){ }

   void Start () {
   }

   void Update () {
   }

   // interval : start delay
   // scale : target max scale 
   // times : animate time
   public void Animate(float interval, float scales, float times, bool fade, bool longtype = false) {
      Holoville.HOTween.Sequence seq 
         = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms()
                                          .OnComplete(DestroySelf));
      seq.AppendInterval(interval);
      // In the short form, the object fades in after the start delay while scaling to scales over
      // times.
      if (!longtype) {
         seq.Append(gameObject.FadeIn(1.0f / 3.0f, 0.8f));
         seq.Insert(interval, Holoville.HOTween.HOTween.To(gameObject.transform, times, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * scales)));

         if (!fade) {
            seq.Append(gameObject.FadeOut(interval / 3.0f, false));
         }
      } else {
         seq.Insert(interval, gameObject.FadeIn(1.0f / 3.0f, 1.0f));
         // In the long form, the scale snaps to 2 at once through a zero-length tween at the start
         // of the sequence.
         seq.Insert(0f, Holoville.HOTween.HOTween.To(gameObject.transform, 0, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * 2f)));
         seq.Insert(interval, gameObject.SlideY(-30.0f, times, Holoville.HOTween.EaseType.EaseOutQuad, 1.7f));
         if (!fade) {
            // The fade-out starts two thirds of the way into times and lasts the remaining third;
            // for example, interval 0.3 and times 0.9 fade from 0.9 s to 1.2 s.
            seq.Insert(interval + times * 2.0f / 3.0f, gameObject.FadeOut(times / 3.0f, false));
         }
      }

      if (!fade) {
         seq.AppendInterval(interval / 2.0f);
      }
      seq.Play();
   }

   void DestroySelf(Holoville.HOTween.TweenEvent e) {
      Destroy(gameObject);
   }
}
