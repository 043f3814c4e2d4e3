using UnityEngine;

namespace PriveLio.Promotion
{
	/// <summary>
	/// The share of the audio mix that belongs to the ad: the game's sound is lowered by it.
	/// </summary>
	public class AdControl
	{
		public void SetMixAudioVolume(float volume)
		{
			AudioListener.volume = 1f - Mathf.Clamp01(volume);
		}
	}
}
