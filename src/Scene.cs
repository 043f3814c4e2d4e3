/*
 * Drives one scene at a time with a stack of popups above it. Setup must supply the runner before
 * ChangeTo is called. ChangeTo plays the Transition, destroys the old scene root, loads the level
 * additively and finds the new root by the level's name. Popups are instantiated once from
 * Resources, cached by name and reused. Lock and Unlock count nested locks onto the tk2d input
 * flag, and the back key reaches a handler only when nothing is locked or changing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene changes, the popup stack, input locks and the back key. Setup is called once at boot
/// with a runner that survives level loads.
/// </summary>
public static class Scene
{
    const float TransitionTime = 0.5f;

    // The effect every ChangeTo plays; set a DelayTransition or SpotlightTransition to use those.
    public static ITransition Transition = new FadeTransition();

    /// <summary>
    /// Runs the change coroutines and carries the BackKey component added by Setup.
    /// </summary>
    static MonoBehaviour runner;
    static GameObject current;
    /// <summary>
    /// True from ChangeTo until the transition enumerator ends. While true it blocks a second
    /// change and the back key.
    /// </summary>
    static bool changing;
    static int locks;
    static readonly Dictionary<string, GameObject> popupCache = new Dictionary<string, GameObject>();
    /// <summary>
    /// Open popups in order, each paired with its close callback; the last entry is the top popup.
    /// </summary>
    static readonly List<KeyValuePair<GameObject, Callback<object>>> popups = new List<KeyValuePair<GameObject, Callback<object>>>();

    class BackKey : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackKey();
        }
    }

    public static void Setup(MonoBehaviour sceneRunner)
    {
        runner = sceneRunner;
        runner.gameObject.AddComponent<BackKey>();
        current = null;
        changing = false;
        locks = 0;
        popupCache.Clear();
        popups.Clear();
        tk2dUIManager.Instance.InputEnabled = true;
    }

    public static GameObject TopPopup
    {
        get { return popups.Count > 0 ? popups[popups.Count - 1].Key : null; }
    }

    public static bool IsLocked
    {
        get { return locks > 0; }
    }

    public static Camera SceneCamera
    {
        get { return CurrentScene() ? current.GetComponentInChildren<Camera>() : null; }
    }

    public static Camera PopupCamera
    {
        get { return TopPopup ? TopPopup.GetComponentInChildren<Camera>() : null; }
    }

    public static GameObject CurrentScene()
    {
        // Turns a destroyed scene object into a real null, so callers can rely on ?? and plain
        // null checks.
        return current ? current : null;
    }

    public static void ChangeTo(string name, object param = null)
    {
        if (changing)
        {
            Debug.LogWarning("Scene.ChangeTo " + name + " ignored: a change is running");
            return;
        }
        changing = true;
        runner.StartCoroutine(Change(name, param));
    }

    static IEnumerator Change(string name, object param)
    {
        // The first action swaps the level and the second hands param to the new scene. changing
        // is cleared only after the whole effect.
        yield return Transition.ShowTransitionEffect(TransitionTime, () =>
        {
            var scene = Handler<IGameScene>(CurrentScene());
            if (scene != null)
                scene.OnLeaveScene();
            // Only the old scene goes: objects made at run time (ad listeners, runners) stay.
            if (current)
                Object.DestroyImmediate(current);
            current = null;
            // The loaded objects appear only after this frame, so the new root is looked up in the
            // second action.
            Application.LoadLevelAdditive(name);
        }, () =>
        {
            // Finds null when no active object has the level's name. In that case no OnEnterScene
            // runs and CurrentScene stays null.
            current = GameObject.Find(name);
            var scene = Handler<IGameScene>(current);
            if (scene != null)
                scene.OnEnterScene(param);
        });
        changing = false;
    }

    public static void ShowPopup(string name, object param = null, Callback<object> callback = null)
    {
        GameObject popup;
        if (!popupCache.TryGetValue(name, out popup) || !popup)
        {
            popup = (GameObject)Object.Instantiate(Resources.Load<GameObject>(name));
            popup.name = name;
            Object.DontDestroyOnLoad(popup);
            popupCache[name] = popup;
        }
        else if (popups.Exists(p => p.Key == popup))
        {
            Debug.LogWarning("Scene.ShowPopup " + name + " is already open");
            return;
        }
        // Pushed before OnEnterPopup, so the popup is already TopPopup inside its own enter
        // handler.
        popups.Add(new KeyValuePair<GameObject, Callback<object>>(popup, callback));
        popup.SetActive(true);
        Handler<IPopupWnd>(popup).OnEnterPopup(param);
    }

    public static void ClosePopup(object result = null)
    {
        if (popups.Count == 0)
            return;
        var top = popups[popups.Count - 1];
        // Popped before OnLeavePopup and the callback, so a popup opened from the callback lands
        // on the remaining stack.
        popups.RemoveAt(popups.Count - 1);
        Handler<IPopupWnd>(top.Key).OnLeavePopup();
        top.Key.SetActive(false);
        // Only the callback given when this popup was shown gets the result. For example,
        // ClosePopup(true) passes true to it.
        if (top.Value != null)
            top.Value(result);
    }

    public static bool IsPopupOpen()
    {
        return popups.Count > 0;
    }

    public static void SendMessage<T>(string method, object arg = null) where T : Component
    {
        T handler = CurrentScene() ? current.GetComponent<T>() : null;
        if (handler)
            handler.SendMessage(method, arg);
    }

    public static void Lock()
    {
        locks++;
        tk2dUIManager.Instance.InputEnabled = false;
    }

    public static void Unlock()
    {
        // Clamped so extra Unlock calls cannot go negative. For example, Lock, Lock, Unlock leaves
        // 1 lock and input off.
        locks = Mathf.Max(locks - 1, 0);
        tk2dUIManager.Instance.InputEnabled = locks == 0;
    }

    public static void LockWithMsg(string msg)
    {
        Debug.Log(msg);
        Lock();
    }

    public static void UnlockWithMsg()
    {
        Unlock();
    }

    public static void BlockWithMsg(string msg, Camera cam)
    {
        LockWithMsg(msg);
    }

    public static void UnBlock(Camera cam)
    {
        Unlock();
    }

    // The back key reaches one handler: the top popup's OnEscape, else the scene's.
    static void OnBackKey()
    {
        GameObject target = TopPopup ?? CurrentScene();
        // Presses made during a lock or a scene change are dropped, not queued.
        if (!IsLocked && !changing && target)
            target.SendMessage("OnEscape", null, SendMessageOptions.DontRequireReceiver);
    }

    static T Handler<T>(GameObject go) where T : class
    {
        return go ? go.GetComponent(typeof(T)) as T : null;
    }
}
