// Stand-in for the engine's MonoBehaviour, coroutines and Invoke. Awake runs when the behaviour
// is added (or cloned); Start, Update, due Invoke calls and coroutines run in EngineLoop.Step.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool started;
        internal bool destroyed;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<KeyValuePair<double, string>> invokes = new List<KeyValuePair<double, string>>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<double, string>(Time.seconds + time, methodName));
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override Component CloneFor(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneFor(owner);
            copy.started = false;
            copy.coroutines = new List<Coroutine>();
            copy.invokes = new List<KeyValuePair<double, string>>();
            return copy;
        }
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;
        internal double resumeAt;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        /// <summary>
        /// Runs to the next yield: a WaitForSeconds resumes once the engine's clock has moved on
        /// by its seconds, anything else on the next frame.
        /// </summary>
        internal void Advance()
        {
            done = !routine.MoveNext();
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            resumeAt = wait == null ? 0 : Time.seconds + wait.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
