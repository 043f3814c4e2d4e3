// Stand-in for the native alert dialog plugin (one dialog at a time; the host or a test answers it)
using System;
using UnityEngine;

public static class NativeAlert
{
    static string cancel;
    static Action<bool> callback;

    public static bool IsOpen { get; private set; }
    public static string Title { get; private set; }
    public static string Message { get; private set; }

    // cancel is null for a dialog with the ok button only. A new dialog replaces an open one.
    public static void Show(string title, string message, string ok, string cancelLabel, Action<bool> cb)
    {
        Title = title;
        Message = message;
        cancel = cancelLabel;
        callback = cb;
        IsOpen = true;
        Debug.Log("Alert: " + title + " | " + message + " [" + ok + (cancelLabel == null ? "" : "/" + cancelLabel) + "]");
    }

    // Presses ok (true) or cancel (false); a dialog without cancel can only answer ok.
    public static void Answer(bool ok)
    {
        if (!IsOpen)
            return;
        IsOpen = false;
        var cb = callback;
        callback = null;
        if (cb != null)
            cb(ok || cancel == null);
    }
}
