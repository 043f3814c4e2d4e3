/*
 * Hands a delayed action to TaskManager.DoSecondsAfter, which runs it from a coroutine.
 */
using System;

namespace PriveLio
{
    public static class Timer
    {
        public static void DoAfter(Action action, float seconds)
        {
            TaskManager.DoSecondsAfter(action, seconds);
        }
    }
}
