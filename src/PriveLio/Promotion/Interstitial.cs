/*
 * Keeps the load state shared by every network's interstitial and creates one by network name.
 * Subclasses implement OnLoad and OnShow and answer through the callbacks they are given.
 */
using System;
using PriveLio.Diagnostics;

namespace PriveLio.Promotion
{
	/// <summary>
	/// A full-screen ad of one network. Subclasses load and show it; this class keeps its state.
	/// </summary>
	public abstract class Interstitial
	{
		private bool loading;

		public static Interstitial Create(string adNetwork, string key1, string key2)
		{
			switch(adNetwork)
			{
			case "AppLovin":
				return new AppLovinInterstitialImpl(key1);
			case "AudienceNetwork":
				return new AudienceNetworkInterstitial(key1);
			}
			Debugger.Assert(false, "Interstitial.Create unknown network " + adNetwork);
			return null;
		}

		public bool IsLoaded { get; private set; }

		/// <summary>
		/// True only when no load is pending and no loaded ad is waiting, so callers that check it
		/// never start overlapping loads.
		/// </summary>
		public bool IsLoadable { get { return !loading && !IsLoaded; } }

		public void Load(Action<bool> callback)
		{
			loading = true;
			OnLoad((string result) => {
				loading = false;
				// Any result other than the exact string "success" counts as a failed load.
				IsLoaded = result == "success";
				Platform.SafeCallback(callback, IsLoaded);
			});
		}

		public void Show(string condition, Action onShown, Action onClose)
		{
			Debugger.Log(GetType().Name + ".Show COND(" + condition + ")");
			// Cleared before the show starts, so the ad counts as used and IsLoadable turns true
			// again for the next load.
			IsLoaded = false;
			OnShow(onShown, onClose);
		}

		protected abstract void OnLoad(Action<string> onLoaded);

		protected abstract void OnShow(Action onShown, Action onClose);

		protected void SendImpressionLog(bool clicked)
		{
			Debugger.Log(GetType().Name + " impression clicked=" + clicked);
		}
	}
}
