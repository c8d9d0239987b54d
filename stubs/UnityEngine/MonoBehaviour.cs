// Stand-in for UnityEngine's MonoBehaviour and its coroutines: scripts get Awake/OnEnable/Start/Update/
// LateUpdate/OnDisable/OnDestroy from UnityPlayer's frame loop (found by name, private ones too);
// coroutines resume once a frame after Update, waiting on WaitForSeconds, WWW, AsyncOperation, another
// Coroutine or a nested IEnumerator; Invoke calls a method by name after a delay.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    // Nothing is drawn: the end of the frame is reached at the next frame.
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly string m_name;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        float m_until;
        internal int m_frame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            m_owner = owner; m_name = name;
            m_stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (m_wait is WaitForSeconds) return Time.time >= m_until;
                if (m_wait is WWW w) return w.isDone;
                if (m_wait is AsyncOperation op) return op.isDone;
                if (m_wait is Coroutine c) return c.m_done;
                return true;   // null or anything else: the next frame
            }
        }

        // Runs to the next yield that has to wait; an exception is logged and ends the coroutine.
        internal void Step()
        {
            m_frame = UnityPlayer.s_frame;
            m_wait = null;
            try
            {
                while (!m_done && m_stack.Count > 0)
                {
                    IEnumerator top = m_stack.Peek();
                    if (!top.MoveNext()) { m_stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                    if (y is WaitForSeconds ws) m_until = Time.time + ws.m_seconds;
                    m_wait = y;
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, m_owner);
            }
            m_done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake, m_started;

        public Coroutine StartCoroutine(IEnumerator routine) => UnityPlayer.StartRoutine(this, routine, null);

        // Starts the coroutine method of that name (it may take one argument); only these can be stopped by name.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            if (UnityPlayer.Call(this, methodName, value) is IEnumerator routine) return UnityPlayer.StartRoutine(this, routine, methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in UnityPlayer.s_routines) if (c.m_owner == this && c.m_name == methodName) c.m_done = true;
        }

        public void Invoke(string methodName, float time) { UnityPlayer.s_invokes.Add(new UnityPlayer.Invocation(this, methodName, Time.time + time)); }

        public void CancelInvoke(string methodName) { UnityPlayer.s_invokes.RemoveAll(i => i.owner == this && i.name == methodName); }
    }
}
