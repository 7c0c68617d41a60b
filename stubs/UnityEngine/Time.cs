// Stand-in for the engine's clock and frame loop. The clock starts at 0 and moves only when the
// host (the start program or a test) steps a frame, by 1 / Application.targetFrameRate; it is
// not wall time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double seconds;

        public static float realtimeSinceStartup
        {
            get { return (float)seconds; }
        }
    }

    /// <summary>
    /// What the engine does between frames, for the host (the start program or a test) to call.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        /// <summary>
        /// One frame: the clock moves on, then Start (once), the due Invoke calls, Update and the
        /// coroutines run on the active behaviours, and a key pressed for this frame is let go.
        /// </summary>
        public static void Step()
        {
            Time.seconds += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] active = behaviours.FindAll(b => b.gameObject.activeInHierarchy).ToArray();
            foreach (MonoBehaviour behaviour in active)
            {
                if (!behaviour.started && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in active)
            {
                foreach (KeyValuePair<double, string> invoke in behaviour.invokes.FindAll(i => i.Key <= Time.seconds))
                {
                    behaviour.invokes.Remove(invoke);
                    if (!behaviour.destroyed)
                    {
                        Call(behaviour, invoke.Value);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in active)
            {
                if (!behaviour.destroyed)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in active)
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (!behaviour.destroyed && behaviour.coroutines.Contains(coroutine) && coroutine.resumeAt <= Time.seconds)
                    {
                        coroutine.Advance();
                    }
                }
                behaviour.coroutines.RemoveAll(c => c.done);
            }
            Input.keysDown.Clear();
        }

        /// <summary>
        /// Holds the key down for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        /// <summary>
        /// Calls the named method of the behaviour, if it has one; an exception is logged, and the
        /// frame goes on, as in the engine.
        /// </summary>
        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                if (method != null)
                {
                    method.Invoke(behaviour, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Steps frames until the clock has moved on by the given seconds.
        /// </summary>
        public static void Run(float seconds)
        {
            double end = Time.seconds + seconds;
            while (Time.seconds < end)
            {
                Step();
            }
        }
    }
}
