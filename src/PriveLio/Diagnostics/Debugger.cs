using UnityEngine;

namespace PriveLio.Diagnostics
{
    public static class Debugger
    {
        // A failed assertion is logged as an error; it never throws.
        public static void Assert(bool condition, string message = null)
        {
            if (!condition)
                Debug.LogError("Assertion failed" + (message == null ? "" : ": " + message));
        }

        public static void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
