// Stand-in for the Audience Network Java plugin (interstitial and banner; each answers its Unity listener proxy a frame or more later)
using System;
using UnityEngine;

namespace AudienceNetworkJava
{
    /// <summary>
    /// An ad of one placement; a load without a placement id fails.
    /// </summary>
    public abstract class Ad
    {
        protected readonly string placementId;
        protected readonly AndroidJavaProxy listener;
        protected bool loaded;
        readonly string loadedEvent, errorEvent;

        protected Ad(string placementId, AndroidJavaProxy listener, string loadedEvent, string errorEvent)
        {
            this.placementId = placementId;
            this.listener = listener;
            this.loadedEvent = loadedEvent;
            this.errorEvent = errorEvent;
        }

        public void load()
        {
            Engine.Later(2, () =>
            {
                loaded = !string.IsNullOrEmpty(placementId);
                if (loaded) Tell(loadedEvent);
                else Tell(errorEvent, "no placement id");
            });
        }

        protected void Tell(string method, params object[] args)
        {
            listener.Invoke(method, args);
        }
    }

    [JavaClass("audiencenetwork.UnityInterstitial")]
    public class UnityInterstitial : Ad
    {
        public UnityInterstitial(string placementId, AndroidJavaProxy listener) : base(placementId, listener, "onAdLoaded", "onError") { }

        // The ad is displayed, stays on screen for a second and is dismissed.
        public void show()
        {
            bool ready = loaded;
            loaded = false;
            Engine.Later(2, () =>
            {
                if (!ready)
                {
                    Tell("onError", "not loaded");
                    return;
                }
                Tell("onInterstitialDisplayed");
                Engine.Later(30, () => Tell("onInterstitialDismissed"));
            });
        }
    }

    [JavaClass("audiencenetwork.UnityBanner")]
    public class UnityBanner : Ad
    {
        public UnityBanner(string placementId, AndroidJavaProxy listener) : base(placementId, listener, "onBannerAdLoaded", "onBannerError") { }

        public void show()
        {
            Debug.Log("Audience Network banner " + placementId + (loaded ? " shown" : " not loaded"));
        }
    }
}
