/*
 * Android ad events are passed from Java to C#: each proxy holds a C# listener and forwards every
 * call it gets from the Java side to that listener with the same arguments. One proxy carries
 * interstitial events and the other carries banner events.
 */
using UnityEngine;

namespace PriveLio.Promotion {
	public class AudienceNetworkAndroid : AndroidJavaProxy {
		private IAudienceNetworkListener listener;
		/// <summary>
		/// The base constructor names the Java interface this proxy implements; the method names
		/// below must match that interface's methods for calls to reach them.
		/// </summary>
		public AudienceNetworkAndroid(IAudienceNetworkListener listener) : base("com.privelio.audiencenetwork.UnityAdListener") {
            this.listener = listener;
		}

        void onError(string errorMessage) {
            listener.OnError(errorMessage);
        }
        void onAdLoaded() {
            listener.OnAdLoaded();
        }
        void onInterstitialDisplayed() {
            listener.OnInterstitialDisplayed();
        }
        void onInterstitialDismissed() {
            listener.OnInterstitialDismissed();
        }
        void onAdClicked() {
            listener.OnAdClicked();
        }
	}

	public class AudienceNetworkBannerAndroid : AndroidJavaProxy {
		private IAudienceNetworkBannerListener listener;
		/// <summary>
		/// Same pattern as above, for banner callbacks.
		/// </summary>
		public AudienceNetworkBannerAndroid(IAudienceNetworkBannerListener listener) : base("com.privelio.audiencenetwork.UnityAdBannerListener") {
            this.listener = listener;
		}

        void onBannerError(string errorMessage) {
            listener.OnBannerError(errorMessage);
        }
        void onBannerAdLoaded() {
            listener.OnBannerAdLoaded();
        }
        void onBannerAdClicked() {
            listener.OnBannerAdClicked();
        }
	}
}
