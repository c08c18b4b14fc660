// Part of the plain Unity engine stand-in: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_Predicate(); }
        }
    }

    // Only named by UniRx's list of yield instruction types; nothing downloads.
    public class WWW
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _Done;

        public bool isDone
        {
            get { return _Done; }
        }

        /// <summary>
        /// Progress here is only 0 or 1, set by the done flag, unlike Unity, which reports
        /// fractional progress while an operation loads.
        /// </summary>
        public float progress
        {
            get { return _Done ? 1f : 0f; }
        }
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators are pushed) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        enum Phase { Update, Fixed, EndOfFrame }

        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        static int s_PhaseSerial;

        readonly MonoBehaviour _Owner;
        readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
        bool _Done;
        Phase _Phase;
        int _WaitStep;
        int _WaitSerial;
        float _ResumeAt;
        object _WaitFor;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _Owner = owner;
            _Stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_All.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_All)
            {
                if (c._Owner == (object)owner)
                {
                    c._Done = true;
                }
            }
        }

        internal static void RunUpdate()
        {
            Run(Phase.Update);
        }

        internal static void RunFixed()
        {
            Run(Phase.Fixed);
        }

        internal static void RunEndOfFrame()
        {
            Run(Phase.EndOfFrame);
        }

        static void Run(Phase phase)
        {
            var serial = ++s_PhaseSerial;
            var n = s_All.Count;
            for (var i = 0; i < n; i++)
            {
                var c = s_All[i];
                if (!c._Done && c._Phase == phase && c._WaitSerial < serial && c.Ready())
                {
                    c.Advance();
                }
            }
            s_All.RemoveAll(c => c._Done);
        }

        bool Ready()
        {
            if (_Phase != Phase.EndOfFrame && _WaitStep >= Host.s_StepIndex)
            {
                return false;
            }
            if (_WaitFor is Coroutine co)
            {
                return co._Done;
            }
            if (_WaitFor is AsyncOperation op)
            {
                return op._Done;
            }
            return Time.time >= _ResumeAt;
        }

        void Advance()
        {
            while (!_Done)
            {
                if (_Stack.Count == 0)
                {
                    _Done = true;
                    ResumeWaiters();
                    return;
                }
                var top = _Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    _Done = true;
                    Host.ReportException(ex);
                    return;
                }
                if (_Done)
                {
                    return;
                }
                if (!moved)
                {
                    _Stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _Stack.Push(nested);
                    continue;
                }
                if (current is Coroutine co && co._Done)
                {
                    continue;
                }
                Wait(current);
                return;
            }
        }

        // Coroutines waiting on this one go on in the same pass, as a nested coroutine's caller does.
        void ResumeWaiters()
        {
            foreach (var c in s_All.ToArray())
            {
                if (!c._Done && c._WaitFor == this)
                {
                    c.Advance();
                }
            }
        }

        void Wait(object current)
        {
            _WaitStep = Host.s_StepIndex;
            _WaitSerial = s_PhaseSerial;
            _WaitFor = current;
            _ResumeAt = float.MinValue;
            _Phase = current is WaitForEndOfFrame ? Phase.EndOfFrame : current is WaitForFixedUpdate ? Phase.Fixed : Phase.Update;
            if (current is WaitForSeconds w)
            {
                _ResumeAt = Time.time + w.m_Seconds;
            }
        }
    }
}
