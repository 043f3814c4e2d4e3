/*
 * AppLovinManager
 */
using UnityEngine;

using PriveLio;
using PriveLio.Diagnostics;
public class AppLovinManager : MonoBehaviour {
    /// <summary>
    /// Ad events are routed to callbacks kept in static fields, so every instance shares them and
    /// callers must set one before its event arrives.
    /// </summary>
    public static string appKey;
    /// <summary>
    /// Given true when an interstitial loads and false when loading fails, then cleared.
    /// </summary>
    public static System.Action<bool> loadCallback;
    public static System.Action shownCallback;
    /// <summary>
    /// Given true on a click and false when the interstitial is hidden; whichever of these events
    /// comes first fires it and clears it.
    /// </summary>
    public static System.Action<bool> closeCallback;
    
    public void Initialize(string _appKey) {
        // Only the first call stores the key and sets up the SDK: key first, then this object's
        // name as the listener, then initialization.
        if (appKey == null) {
            appKey = _appKey;

            AppLovin.SetSdkKey(appKey);
            AppLovin.SetUnityAdListener(gameObject.name);
            AppLovin.InitializeSdk();
        } else {
            // Later calls change nothing and only assert that they pass the same key.
            PriveLio.Diagnostics.Debugger.Assert(appKey == _appKey, "AppLovinManager.Initialize - appKey diff _appKey");
        }
    }
    
    /// <summary>
    /// The event text is matched by substring, the matching callback is fired and then cleared, so
    /// each assignment runs at most once; text that matches no branch is only logged.
    /// </summary>
    private void onAppLovinEventReceived (string ev) {
        Debugger.Assert(appKey != null, "AppLovinManager.onAppLovinEventReceived - appKey is null " + ev);
        Debugger.Log("AppLovinManager.onAppLovinEventReceived : " + ev);
            
        if (ev.Contains("LOADEDINTER")) {
            Debugger.Assert(loadCallback != null, "AppLovinManager.onAppLovinEventReceived - loadCallback is null " + ev);
            
            Platform.SafeCallback(loadCallback, true);
            loadCallback = null;
        } else if(ev.Contains("LOADINTERFAILED")) {
            Debugger.Assert(loadCallback != null, "AppLovinManager.onAppLovinEventReceived - loadCallback is null " + ev);
                            
            Platform.SafeCallback(loadCallback, false);
            loadCallback = null;
        } else if (ev.Contains("DISPLAYEDINTER")) {
            Debugger.Assert(shownCallback != null, "AppLovinManager.onAppLovinEventReceived - shownCallback is null " + ev);
            
            Platform.SafeCallback(shownCallback);
            shownCallback = null;
        } else if (ev.Contains("CLICKED")) {
            Debugger.Assert(closeCallback != null, "AppLovinManager.onAppLovinEventReceived - closeCallback is null " + ev);
            
            Platform.SafeCallback(closeCallback, true);
            closeCallback = null;
        } else if (ev.Contains("HIDDENINTER")) {
            Debugger.Assert(closeCallback != null, "AppLovinManager.onAppLovinEventReceived - closeCallback is null " + ev);
            
            Platform.SafeCallback(closeCallback, false);
            closeCallback = null;
        }
    }

    void Awake() {
    }
}
