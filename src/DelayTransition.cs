/*
 * Three ITransition coroutines run a leave callback and an enter callback around a timed effect: a
 * plain wait, a fade out and in, or a spotlight show and hide. The fade and spotlight versions
 * split the duration in half between the two phases, lock the scene while an effect plays, and
 * unlock it around the leave callback.
 */
using System;
using System.Collections;
using UnityEngine;
using PriveLio.Diagnostics;

public class DelayTransition : ITransition
{
	public DelayTransition()
	{
	}

	#region ITransition implementation

	public string Name {
		get { return "Delay"; }
	}

	public IEnumerator ShowTransitionEffect(float duration, Action onDidLeaveScene, Action onDidEnterScene)
	{
		// A zero or negative duration runs both callbacks on the coroutine's first step, without
		// waiting.
		if (duration > 0) {
			yield return new WaitForSeconds(duration);
		}
		
		if (onDidLeaveScene != null) {
			onDidLeaveScene();
		}
		
		if (onDidEnterScene != null) {
			onDidEnterScene();
		}
	}
	#endregion
}

public class FadeTransition : ITransition
{
	public FadeTransition()
	{
	}
	
	#region ITransition implementation
	
	public string Name {
		get { return "Fade"; }
	}
	
	public IEnumerator ShowTransitionEffect(float duration, Action onDidLeaveScene, Action onDidEnterScene)
	{
		Debugger.Assert(duration > 0, "Duration time must be bigger than zero.");
		// A duration of 1.0 gives 0.5 seconds of fade out followed by 0.5 seconds of fade in.
		float fadeTime = duration * 0.5f;
		
		if (Scene.CurrentScene() != null) {
			Scene.Lock();
		}
		
		GUISceneFader.FadeOut(fadeTime, 1.0f);
		yield return new WaitForSeconds(fadeTime);
		
		if (Scene.CurrentScene() != null) {
			Scene.Unlock();
		}

		if (onDidLeaveScene != null) {
			onDidLeaveScene();
		}
		
		Scene.Lock();
		
		GUISceneFader.FadeIn(fadeTime);
		yield return new WaitForSeconds(fadeTime);
		
		if (onDidEnterScene != null) {
			onDidEnterScene();
		}
		
		Scene.Unlock();
	}
	#endregion
}

public class SpotlightTransition : ITransition
{
	public SpotlightTransition()
	{
	}
	
	#region ITransition implementation
	
	public string Name {
		get { return "Spotlight"; }
	}
	
	public IEnumerator ShowTransitionEffect(float duration, Action onDidLeaveScene, Action onDidEnterScene)
	{
		Debugger.Assert(duration > 0, "Duration time must be bigger than zero.");
		float spotTime = duration * 0.5f;
		
		if (Scene.CurrentScene() != null) {
			Scene.Lock();

			GUISceneSpotlight.Show(spotTime, "Spotlight");
			yield return new WaitForSeconds(spotTime);

			Scene.Unlock();
		}
		
		if (onDidLeaveScene != null) {
			onDidLeaveScene();
		}
		
		Scene.Lock();
		// When a scene exists, the whole run lasts the duration plus 0.2 seconds, so 1.0 becomes
		// 0.5 + 0.2 + 0.5.
		yield return new WaitForSeconds(0.2f);
		
		GUISceneSpotlight.Hide(spotTime, "Spotlight");
		yield return new WaitForSeconds(spotTime);
		
		if (onDidEnterScene != null) {
			onDidEnterScene();
		}
		
		Scene.Unlock();
	}
	#endregion
}
