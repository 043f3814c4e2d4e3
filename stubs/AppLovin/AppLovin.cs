// Stand-in for the AppLovin Unity plugin (interstitials; events sent by name to the listener object a few frames later)
using System;
using UnityEngine;

public static class AppLovin
{
    static string sdkKey, listener;
    static bool ready, preloaded;

    public static void SetSdkKey(string key) { sdkKey = key; }

    public static void SetUnityAdListener(string objectName) { listener = objectName; }

    public static void InitializeSdk() { ready = !string.IsNullOrEmpty(sdkKey); }

    public static bool HasPreloadedInterstitial() { return preloaded; }

    public static void PreloadInterstitial()
    {
        Engine.Later(2, () =>
        {
            preloaded = ready;
            Send(ready ? "LOADEDINTER" : "LOADINTERFAILED");
        });
    }

    // The ad is displayed, stays on screen for a second and is closed.
    public static void ShowInterstitial()
    {
        if (!preloaded) return;
        preloaded = false;
        Engine.Later(2, () =>
        {
            Send("DISPLAYEDINTER");
            Engine.Later(30, () => Send("HIDDENINTER"));
        });
    }

    static void Send(string ev)
    {
        GameObject target = GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", ev);
    }
}
