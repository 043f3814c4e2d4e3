// Stand-in for the Audience Network Java plugin (interstitial and banner; each answers its Unity listener proxy a frame later)
using System;
using UnityEngine;

namespace AudienceNetworkJava
{
    [JavaClass("audiencenetwork.UnityInterstitial")]
    public class UnityInterstitial
    {
        readonly string placementId;
        readonly AndroidJavaProxy listener;
        bool loaded;

        public UnityInterstitial(string placementId, AndroidJavaProxy listener)
        {
            this.placementId = placementId;
            this.listener = listener;
        }

        public void load()
        {
            Plugin.Later(2, () =>
            {
                loaded = !string.IsNullOrEmpty(placementId);
                Plugin.Tell(listener, loaded ? "onAdLoaded" : "onError", "no placement id");
            });
        }

        // The ad is displayed, stays on screen for a second and is dismissed.
        public void show()
        {
            if (!loaded)
            {
                Plugin.Later(2, () => Plugin.Tell(listener, "onError", "not loaded"));
                return;
            }
            loaded = false;
            Plugin.Later(2, () =>
            {
                Plugin.Tell(listener, "onInterstitialDisplayed");
                Plugin.Later(30, () => Plugin.Tell(listener, "onInterstitialDismissed"));
            });
        }
    }

    [JavaClass("audiencenetwork.UnityBanner")]
    public class UnityBanner
    {
        readonly string placementId;
        readonly AndroidJavaProxy listener;
        bool loaded;

        public UnityBanner(string placementId, AndroidJavaProxy listener)
        {
            this.placementId = placementId;
            this.listener = listener;
        }

        public void load()
        {
            Plugin.Later(2, () =>
            {
                loaded = !string.IsNullOrEmpty(placementId);
                Plugin.Tell(listener, loaded ? "onBannerAdLoaded" : "onBannerError", "no placement id");
            });
        }

        public void show()
        {
            Debug.Log("AudienceNetwork banner " + placementId + (loaded ? " shown" : " not loaded"));
        }
    }

    static class Plugin
    {
        public static void Later(int frames, Action action)
        {
            Action hook = null;
            hook = () =>
            {
                if (--frames > 0) return;
                Engine.FrameHooks.Remove(hook);
                action();
            };
            Engine.FrameHooks.Add(hook);
        }

        // Error methods take the message; the others take nothing.
        public static void Tell(AndroidJavaProxy listener, string method, string error = null)
        {
            listener.Invoke(method, method.Contains("rror") ? new object[] { error } : new object[0]);
        }
    }
}
