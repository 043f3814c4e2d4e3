using UnityEngine;
using Holoville.HOTween;

public class NumberTile : MonoBehaviour
{
	public tk2dSprite _sprite;
	
	/// <summary>
	/// The number object.
	/// </summary>
	public GameObject numberObj;
	public GameObject noteObj;
	
	/// <summary>
	/// The hint.
	/// </summary>
	public GameObject hint;
	
	/// <summary>
	/// The Number.
	/// </summary>
	public int Number;
	   	
   	public Vector3 orgPosition;
   	public Vector3 orgAngle;
   	public Vector3 particleOffset;
   	
   	void Awake ()
   	{
   		// Captured once at Awake; Reset returns the tile to these values after moves or rotations.
   		this.orgPosition = this.transform.localPosition;
   		this.particleOffset = orgPosition;
   		this.orgAngle  = this.transform.localEulerAngles;
   	}
      	
  	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset ()
	{
		// The sprite name depends on Number, e.g. 7 gives "big_tile_7", so Number must be set
		// before Reset.
		_sprite.spriteName = "big_tile_" + Number;
		transform.localPosition = orgPosition;
		transform.localEulerAngles= orgAngle;

	}
	
	/// <summary>
	/// Changes the color.
	/// </summary>
	/// <param name='newColor'>
	/// New color.
	/// </param>
	public void ChangeColor (Color newColor)
	{
		_sprite.color = newColor;
	}
	
	/// <summary>
	/// Shows the mark.
	/// </summary>
	public void ShowMark ()
	{
		this.MarkHint (true);
	}
	
	/// <summary>
	/// Sets the scale of NumberObj 
	/// </summary>
	public void SetNumberScale (Vector3 scale)
	{
		this.numberObj.transform.localScale = scale;
	}
	
	/// <summary>
	/// Highlights the hint.
	/// </summary>
	public void MarkHint (bool mark)
	{
		if (mark) {
			// Scales down from 1.5x to the current scale over 0.5 s while fading in.
			HOTween.From (hint.transform, 0.5f,
					"localScale",
					Vector3.one* 1.5f);
			hint.FadeIn (1.1f, 1, null);			
			
			// Sent at once, not when the tween ends, because the tweens above run asynchronously.
			Scene.SendMessage<PuzzlePlaySceneHandler>("FinishHintAnimation");
		} else {
			// Fades out only if visible, so unmarking a hidden hint does nothing.
			if (hint.activeSelf) {
				hint.FadeOut ();
			} 
		}
	}
	
	/// <summary>
	/// Marks the highlight.
	/// </summary>
	public void MarkHighlight ()
	{
		noteObj.SetActive(true);
	}
	
	/// <summary>
	/// Des the mark highlight.
	/// </summary>
	public void DeMarkHighlight ()
	{
		noteObj.SetActive(false);
	}
	
	public void FadeIn (float fadeTime = 0.3f)
	{
		_sprite.Fade(true, fadeTime);
	}
	
	public void FadeOut (float fadeTime = 0.3f)
	{
		_sprite.Fade(false, fadeTime);
	}
	
	public void SetCollider (bool enabled)
	{
		// Needs a collider on numberObj; this toggles whether the number can receive input.
		numberObj.collider.enabled = enabled;
	}
}
