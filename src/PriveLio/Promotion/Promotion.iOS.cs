/*
 * An interstitial is built on AppLovin by handing callbacks to the shared static fields of
 * AppLovinManager, whose event handler fires them later. The first constructor creates a
 * GameObject named "Applovin" that carries the manager. Loading reports "success" at once if an ad
 * is already preloaded; otherwise it stores a load callback and asks the SDK to preload. Showing
 * stores the close and shown callbacks before it calls the SDK, so events raised during the show
 * find them set.
 */
using UnityEngine;
using System;

using PriveLio.Diagnostics;

public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
    /// <summary>
    /// The constructor takes a type and keeps nothing.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type type) {}
}

namespace PriveLio.Promotion {
	public class AppLovinInterstitialImpl : Interstitial {
        /// <summary>
        /// Shared by all instances; stays null until the first constructor runs.
        /// </summary>
        private static AppLovinManager instance = null;

		public AppLovinInterstitialImpl(string appKey) : base() {
            Debugger.Log("AppLovinInterstitialImpl.ctor with " + appKey);
            Debugger.Assert(instance == null || AppLovinManager.appKey == appKey, "AppLovinInterstitialImpl.ctor appKey differs");
            // Only the first constructor creates the manager; later instances share it and must
            // pass its key.
            if (instance != null) return;
            
            GameObject gameObject = new GameObject();
            gameObject.name = "Applovin";
            
            instance = gameObject.AddComponent<AppLovinManager>();
            instance.Initialize(appKey);
		}
		
		protected override void OnLoad(Action<string> onLoaded) {
			Debugger.Log("AppLovinInterstitialImpl.OnLoad");
            Debugger.Assert(AppLovinManager.loadCallback == null);
            if (AppLovin.HasPreloadedInterstitial()) {
                Platform.SafeCallback(onLoaded, "success");
                return;    
            }
            // Maps the manager's bool to the "success" or "fail" string that onLoaded expects; it
            // is set before PreloadInterstitial so the event finds it.
            AppLovinManager.loadCallback = (bool success) => {
                Platform.SafeCallback(onLoaded, success?"success":"fail");
            };
            AppLovin.PreloadInterstitial();
		}
		
		protected override void OnShow(Action onShown, Action onClose) {
			Debugger.Log("AppLovinInterstitialImpl.OnShow");
            Debugger.Assert(AppLovinManager.shownCallback == null);
            Debugger.Assert(AppLovinManager.closeCallback == null);
            
            // The bool from the manager is true after a click and false after the ad is hidden,
            // and it is passed on to the impression log.
            AppLovinManager.closeCallback = (bool success) => {
                Platform.SafeCallback(onClose);
                SendImpressionLog(success);
            };
            
            AppLovinManager.shownCallback = () => {
                Platform.SafeCallback(onShown);
            };

            if (AppLovin.HasPreloadedInterstitial()) AppLovin.ShowInterstitial();
            else {
                // Nothing to show: the callbacks are dropped and the ad closes at once.
                AppLovinManager.shownCallback = null;
                AppLovinManager.closeCallback = null;
                Platform.SafeCallback(onClose);
            }
		}
	}
}
