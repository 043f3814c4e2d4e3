using System;
using UnityEngine;
using PriveLio.Localization;

namespace PriveLio
{
    public static class Platform
    {
        // The last point named by SetRecoverPoint, e.g. "admanager" before an ad is shown.
        public static string RecoverPoint;

        public static void SetRecoverPoint(string point)
        {
            RecoverPoint = point;
        }

        /// <summary>
        /// Runs the action if there is one; an exception it throws is logged, not passed on.
        /// </summary>
        public static void SafeCall(Action action)
        {
            try
            {
                if (action != null)
                    action();
            }
            catch (Exception e)
            {
                Debug.LogError("Platform.SafeCall: " + e);
            }
        }

        public static void SafeCallback(Action callback)
        {
            SafeCall(callback);
        }

        public static void SafeCallback<T>(Action<T> callback, T arg)
        {
            if (callback != null)
                SafeCall(() => callback(arg));
        }

        public static void SafeCallback<T>(Callback<T> callback, T arg)
        {
            if (callback != null)
                SafeCall(() => callback(arg));
        }

        /// <summary>
        /// Shows the native alert; every word is a Locale key (text that is no key shows as is).
        /// callback gets true for ok, false for cancel.
        /// </summary>
        public static void SystemAlert(string title, string message, string ok, string cancel = null, Action<bool> callback = null)
        {
            NativeAlert.Show(Locale.GetString(title), Locale.GetString(message), Locale.GetString(ok),
                cancel == null ? null : Locale.GetString(cancel), callback);
        }
    }
}
