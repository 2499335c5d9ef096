// Stand-in for UnityEngine (Unity engine): coroutine handles and yield instructions
// (Coroutine, WaitForSeconds, WaitUntil, ..., AsyncOperation). EngineHost resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done, m_Stopped;
        internal Coroutine m_Child;           // nested IEnumerator started by this one's yield
        internal Coroutine m_WaitingOn;
        internal List<Coroutine> m_Waiters;
        internal int m_Wait;                  // EngineHost.Wait* constant
        internal int m_ReadyFrame;
        internal double m_ResumeTime;
        internal AsyncOperation m_Op;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Runs as a nested coroutine: checked once when yielded, then once per frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_End = -1;
        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0) m_End = Time.s_UnscaledTime + waitTime;
                if (Time.s_UnscaledTime + 1e-6 < m_End) return true;
                m_End = -1;
                return false;
            }
        }

        public override void Reset() { m_End = -1; }
    }

    // Base of scene loads and asset requests. Other parts of the engine stand-in subclass it
    // (ResourceRequest, AssetBundleRequest, AssetBundleCreateRequest...) through the
    // protected internal constructor and finish it with SetDone(), which sets isDone and
    // progress = 1 and raises completed. A coroutine yielding it resumes once isDone.
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;

        protected internal AsyncOperation() { }

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void SetDone()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            var handlers = m_Completed;
            m_Completed = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try { h(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
