/*
 * Runs actions on a later frame or after a delay. It starts coroutines on one hidden Runner
 * object, made on first use and kept across level loads.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PriveLio
{
    /// <summary>
    /// Runs actions later on the engine's frames, through a hidden object made on first use.
    /// </summary>
    public static class TaskManager
    {
        class Runner : MonoBehaviour
        {
        }

        static Runner runner;

        public static void DoNextFrame(Action action)
        {
            Run(Later(null, action));
        }

        public static void DoSecondsAfter(Action action, float seconds)
        {
            Run(Later(new WaitForSeconds(seconds), action));
        }

        static IEnumerator Later(object wait, Action action)
        {
            // A null yield resumes on the next frame, and a WaitForSeconds resumes after that much
            // scaled time.
            yield return wait;
            action();
        }

        static void Run(IEnumerator routine)
        {
            // Unity's destroyed-object check makes a new runner if the old one was destroyed.
            if (!runner)
            {
                var go = new GameObject("TaskManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(routine);
        }
    }
}
