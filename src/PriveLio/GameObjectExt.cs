using UnityEngine;
using Holoville.HOTween;

namespace PriveLio
{
    /// <summary>
    /// Tweens on a GameObject. The alpha fades (FadeIn, FadeOut, tk2dSprite.Fade) are in KHUtil.
    /// </summary>
    public static class GameObjectExt
    {
        class Blinker : MonoBehaviour
        {
            public float period, start;

            void Update()
            {
                // Alpha goes 1 -> 0 -> 1, each half taking one period.
                KHUtil.Alpha(KHUtil.Tinted(gameObject), System.Math.Abs(1f - (Time.time - start) / period % 2f), true);
            }
        }

        /// <summary>
        /// Turns the object count full turns about z, relative to its angle when the tween starts.
        /// </summary>
        public static Tweener Round(this GameObject go, int count, float time, bool clockwise)
        {
            return HOTween.To(go.transform, time, new TweenParms().Prop("localEulerAngles", new Vector3(0f, 0f, (clockwise ? -360f : 360f) * count), true));
        }

        public static Tweener SlideY(this GameObject go, float amount, float time, EaseType ease, float delay = 0f)
        {
            return HOTween.To(go.transform, time, new TweenParms().Prop("localPosition", new Vector3(0f, amount, 0f), true).Ease(ease).Delay(delay));
        }

        public static void Blink(this GameObject go, float time)
        {
            var blinker = go.GetComponent<Blinker>();
            if (!blinker)
                blinker = go.AddComponent<Blinker>();
            blinker.period = time;
            blinker.start = Time.time;
            blinker.enabled = true;
        }

        /// <summary>
        /// Stops blinking and leaves the object fully opaque.
        /// </summary>
        public static void StopBlink(this GameObject go)
        {
            var blinker = go.GetComponent<Blinker>();
            if (!blinker)
                return;
            blinker.enabled = false;
            KHUtil.Alpha(KHUtil.Tinted(go), 1f, true);
        }
    }
}
