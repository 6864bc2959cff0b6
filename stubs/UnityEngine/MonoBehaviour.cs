// Part of the engine stand-in for Unity (UnityEngine): MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (m_destroyed || m_go is null || (m_go.m_inScene && !m_go.activeInHierarchy))
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineRuntime.StartCoroutine(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) { EngineRuntime.StopCoroutines(this, c => ReferenceEquals(c.m_root, routine)); }

        public void Invoke(string methodName, float time) { EngineRuntime.AddInvoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { EngineRuntime.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineRuntime.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal int m_kind;            // 0 next frame, 1 seconds, 2 fixed update, 3 end of frame, 4 condition
        internal int m_frame;           // frame in which it yielded (a 'null' resumes in a later frame)
        internal double m_until;
        internal Func<bool> m_cond;
        internal bool m_done;
    }

    // Returned by scene loads and asset unloading; a coroutine yielding it resumes when isDone.
    public class AsyncOperation : YieldInstruction
    {
        internal float m_progress;
        internal bool m_done;
        internal bool m_allow = true;
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_progress; } }
        public bool allowSceneActivation { get { return m_allow; } set { m_allow = value; } }
        internal void Finish() { m_progress = 1; m_done = true; }
    }
}
