// Part of the plain Unity engine stand-in: the animator controller, a plain definition the host fills
// (states with their lengths and behaviours; triggers and bools that lead to states).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        // Host-facing: one state of the controller.
        public class State
        {
            public string Name;
            public float Length = 1f;
            // A looping state is not left when its length has passed.
            public bool Loop;
            // Behaviours attached to the state; each Animator works on its own copies, as in Unity.
            public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        }

        // Host-facing definition. The first state is the default one: an Animator rests there and returns there.
        public List<State> States = new List<State>();
        // A trigger that names a state enters it from any state; the state is left after its length.
        public Dictionary<string, string> Triggers = new Dictionary<string, string>();
        // A bool that names a state enters it while true (it then loops) and returns to the default state when false.
        public Dictionary<string, string> Bools = new Dictionary<string, string>();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public struct AnimatorStateInfo
    {
        internal string Name;

        // Matches the state's name or its full path in the base layer.
        public bool IsName(string name)
        {
            return name == Name || name == "Base Layer." + Name;
        }
    }
}
