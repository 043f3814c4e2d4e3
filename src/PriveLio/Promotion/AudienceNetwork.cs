/*
 * Adapts the Android Audience Network interstitial and banner to the Interstitial and Banner base
 * classes. Each constructor builds a Java ad object and passes it a listener proxy wrapping this
 * object, and the report methods below answer through the listener interfaces. Load and show calls
 * keep their callbacks in fields. The report methods copy a field and clear it before invoking it,
 * so each stored callback runs at most once.
 */
using System;
using UnityEngine;
using PriveLio.Diagnostics;

namespace PriveLio.Promotion
{
	/// <summary>
	/// Called by AudienceNetworkAndroid when the Java side reports on an interstitial.
	/// </summary>
	public interface IAudienceNetworkListener
	{
		void OnError(string errorMessage);
		void OnAdLoaded();
		void OnInterstitialDisplayed();
		void OnInterstitialDismissed();
		void OnAdClicked();
	}

	/// <summary>
	/// Called by AudienceNetworkBannerAndroid when the Java side reports on a banner.
	/// </summary>
	public interface IAudienceNetworkBannerListener
	{
		void OnBannerError(string errorMessage);
		void OnBannerAdLoaded();
		void OnBannerAdClicked();
	}

	public class AudienceNetworkInterstitial : Interstitial, IAudienceNetworkListener
	{
		private AndroidJavaObject ad;
		private Action<string> onLoaded;
		private Action onShown;
		private Action onClose;
		/// <summary>
		/// OnAdClicked sets it during a show, and OnShow resets it. Its value goes with the
		/// impression log when the ad is dismissed.
		/// </summary>
		private bool clicked;

		public AudienceNetworkInterstitial(string placementId)
		{
			ad = new AndroidJavaObject("audiencenetwork.UnityInterstitial", placementId, new AudienceNetworkAndroid(this));
		}

		protected override void OnLoad(Action<string> onLoaded)
		{
			this.onLoaded = onLoaded;
			ad.Call("load");
		}

		protected override void OnShow(Action onShown, Action onClose)
		{
			this.onShown = onShown;
			this.onClose = onClose;
			clicked = false;
			ad.Call("show");
		}

		// An error answers the pending load, or closes the ad when it came while showing.
		public void OnError(string errorMessage)
		{
			Debugger.Log("AudienceNetworkInterstitial.OnError " + errorMessage);
			if(onLoaded != null)
				Loaded("fail");
			else
				Closed();
		}

		public void OnAdLoaded()
		{
			Loaded("success");
		}

		public void OnInterstitialDisplayed()
		{
			Platform.SafeCallback(onShown);
			// Cleared so a repeated display report does not call onShown again.
			onShown = null;
		}

		public void OnInterstitialDismissed()
		{
			Closed();
			// Closed runs first, so the close callback fires before the impression is logged.
			SendImpressionLog(clicked);
		}

		public void OnAdClicked()
		{
			clicked = true;
		}

		private void Loaded(string result)
		{
			// Cleared before the call, so a later error finds no pending load and is treated as a
			// close instead.
			Action<string> cb = onLoaded;
			onLoaded = null;
			Platform.SafeCallback(cb, result);
		}

		private void Closed()
		{
			Action cb = onClose;
			onClose = null;
			Platform.SafeCallback(cb);
		}
	}

	public class AudienceNetworkBanner : Banner, IAudienceNetworkBannerListener
	{
		private AndroidJavaObject ad;
		private Action<bool> onLoaded;

		public AudienceNetworkBanner(string placementId)
		{
			ad = new AndroidJavaObject("audiencenetwork.UnityBanner", placementId, new AudienceNetworkBannerAndroid(this));
		}

		protected override void OnLoad(Action<bool> onLoaded)
		{
			this.onLoaded = onLoaded;
			ad.Call("load");
		}

		protected override void OnShow()
		{
			ad.Call("show");
		}

		public void OnBannerError(string errorMessage)
		{
			Debugger.Log("AudienceNetworkBanner.OnBannerError " + errorMessage);
			// A banner has no show-time callback, so every error reports a failed load. When no
			// load is pending it does nothing.
			Loaded(false);
		}

		public void OnBannerAdLoaded()
		{
			Loaded(true);
		}

		public void OnBannerAdClicked()
		{
			Debugger.Log("AudienceNetworkBanner clicked");
		}

		private void Loaded(bool success)
		{
			Action<bool> cb = onLoaded;
			onLoaded = null;
			Platform.SafeCallback(cb, success);
		}
	}
}
