using UnityEngine;
using UnityEngine.Advertisements;
using System;
using PriveLio.Diagnostics;

namespace PriveLio.Promotion
{
	public class VideoAd
	{
		public enum State
		{
			Closed,		// 초기화 완료 
			Ready,		// 광고 준비완료
			Shown,		// 광고 쇼 
			Completed, 	// 광고 끝까지 시청 
			Skipped, 	// 광고 취소 
			Wrong,		// 광고 에러 defalut
		}

		/// <summary>
		/// The network and key arguments are unused; each call returns a new instance.
		/// </summary>
		public static VideoAd Create(string adn, string k1, string k2)
		{
			return new VideoAd();
		}

		public VideoAd()
		{
		}
		
		public bool IsAvailable()
		{
            return Advertisement.IsReady();
		}
		
		private State currentState = State.Wrong;

		public void Show(IZone zone, Action<bool> callback)
		{
            Debugger.Assert(callback != null, "VideoAd.Show callback is null");
			ShowOptions options = new ShowOptions();
			// Only a finished video ends as Completed, so the callback gets true only when it was
			// watched; a skip is Skipped and a failed show Wrong.
			options.resultCallback = (ShowResult result) => {
                SetState(result == ShowResult.Finished ? State.Shown : result == ShowResult.Skipped ? State.Skipped : State.Wrong);
                if (currentState == State.Shown)
                    SetState (State.Completed);

				Platform.SafeCallback(callback, currentState == State.Completed);
				
				Platform.SafeCall(() => Context.BADControl.SetMixAudioVolume(0f));
			};
            // Mix volume is raised for the ad and set back to 0 once a result arrives.
            Context.BADControl.SetMixAudioVolume(1f);

			Timer.DoAfter(() => Advertisement.Show(null, options), zone.GetDelay());
		}
		
		void SetState(State s)
		{
			if(currentState != s) {
				currentState = s;
				Debugger.Log("VideoAd SetState = " + s);
			}
		}

		public State GetState()
		{
			return currentState;
		}
	}

}
