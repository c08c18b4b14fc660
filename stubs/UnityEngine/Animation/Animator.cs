// Part of the plain Unity engine stand-in: Animator, stepped once a frame by the host loop through the states of its
// controller (see RuntimeAnimatorController), calling its StateMachineBehaviours' OnStateEnter/Update/Exit.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only state timing, triggers, bools and behaviour callbacks are modelled here; unlike Unity,
    /// no animation clip is sampled, so nothing on the object moves or changes.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        // Runtime state, never copied by Instantiate; it starts over when the animator is disabled or deactivated.
        [System.NonSerialized] private RuntimeAnimatorController _Bound;
        [System.NonSerialized] private Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>> _Behaviours;
        [System.NonSerialized] private RuntimeAnimatorController.State _Current;
        [System.NonSerialized] private float _Time;
        [System.NonSerialized] private HashSet<string> _Triggers = new HashSet<string>();
        [System.NonSerialized] private Dictionary<string, bool> _Bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Restart();
            }
        }

        public void SetTrigger(string name)
        {
            _Triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            _Bools[name] = value;
        }

        private bool GetBool(string name)
        {
            bool value;
            return _Bools.TryGetValue(name, out value) && value;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            Bind();
            if (_Behaviours == null) return null;
            foreach (var list in _Behaviours.Values)
            {
                foreach (var b in list)
                {
                    if (b is T found) return found;
                }
            }
            return null;
        }

        // Runs once a frame from the host loop (after coroutines, before LateUpdate).
        internal static void StepAll(float deltaTime)
        {
            foreach (var go in Host.AllLiveObjects)
            {
                foreach (var animator in go.GetComponents<Animator>())
                {
                    if (animator.isActiveAndEnabled) animator.Step(deltaTime);
                    else if (animator._Current != null) animator.Restart();
                }
            }
        }

        private void Restart()
        {
            _Current = null;
            _Time = 0f;
            _Triggers.Clear();
            _Bools.Clear();
        }

        // Each animator works on its own copies of the controller's behaviours, as in Unity.
        private void Bind()
        {
            var def = m_Controller == null ? null : m_Controller;
            if (ReferenceEquals(def, _Bound)) return;
            _Bound = def;
            _Behaviours = null;
            _Current = null;
            if (def == null) return;
            _Behaviours = new Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>>();
            foreach (var state in def.States)
            {
                var copies = new List<StateMachineBehaviour>();
                foreach (var b in state.Behaviours) copies.Add(Instantiate(b));
                _Behaviours[state] = copies;
            }
        }

        private void Step(float deltaTime)
        {
            Bind();
            if (_Bound == null || _Bound.States.Count == 0) return;
            var def = _Bound;
            if (_Current == null)
            {
                Change(def.States[0]);
            }
            else
            {
                _Time += deltaTime;
            }

            var next = FindState(def, NextByTrigger(def));
            if (next == null)
            {
                next = NextByBool(def);
            }
            if (next == null && _Current != def.States[0] && !_Current.Loop && !HeldByBool(def) && _Time >= _Current.Length)
            {
                next = def.States[0];
            }
            if (next != null)
            {
                Change(next);
                return;
            }
            var info = Info(_Current);
            foreach (var b in _Behaviours[_Current].ToArray()) Call(() => b.OnStateUpdate(this, info, 0));
        }

        private string NextByTrigger(RuntimeAnimatorController def)
        {
            foreach (var pair in def.Triggers)
            {
                if (_Triggers.Remove(pair.Key)) return pair.Value;
            }
            return null;
        }

        private RuntimeAnimatorController.State NextByBool(RuntimeAnimatorController def)
        {
            foreach (var pair in def.Bools)
            {
                var on = GetBool(pair.Key);
                if (on && _Current.Name != pair.Value) return FindState(def, pair.Value);
                if (!on && _Current.Name == pair.Value) return def.States[0];
            }
            return null;
        }

        private bool HeldByBool(RuntimeAnimatorController def)
        {
            foreach (var pair in def.Bools)
            {
                if (pair.Value == _Current.Name && GetBool(pair.Key)) return true;
            }
            return false;
        }

        private static RuntimeAnimatorController.State FindState(RuntimeAnimatorController def, string name)
        {
            return name == null ? null : def.States.Find(x => x.Name == name);
        }

        /// <summary>
        /// Transitions here are instant: the old state's OnStateExit calls all finish before the
        /// new state's OnStateEnter in the same step, whereas Unity can overlap both states over a
        /// transition's duration.
        /// </summary>
        private void Change(RuntimeAnimatorController.State next)
        {
            if (_Current != null)
            {
                var leaving = Info(_Current);
                foreach (var b in _Behaviours[_Current].ToArray()) Call(() => b.OnStateExit(this, leaving, 0));
            }
            _Current = next;
            _Time = 0f;
            var info = Info(next);
            foreach (var b in _Behaviours[next].ToArray()) Call(() => b.OnStateEnter(this, info, 0));
        }

        // A throwing behaviour is reported and the others still run, as Unity logs and goes on.
        private static void Call(System.Action callback)
        {
            try
            {
                callback();
            }
            catch (System.Exception ex)
            {
                Host.ReportException(ex);
            }
        }

        /// <summary>
        /// The info carries only the state name; Unity's also reports normalized time, length and
        /// hashes, which have no counterpart here.
        /// </summary>
        private AnimatorStateInfo Info(RuntimeAnimatorController.State state)
        {
            return new AnimatorStateInfo
            {
                Name = state.Name,
            };
        }
    }
}
