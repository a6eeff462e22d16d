// Stand-in for Unity's Animator, StateMachineBehaviour and AnimatorStateInfo: a plain state machine in
// place of an animator controller asset. The host sets it up as the controller would (AddState with a
// length and the state's behaviours, AddTransition on a trigger, a bool or the end of the state); the
// first state added is the default. SetTrigger/SetBool set parameters; at the end of every frame an
// enabled Animator on an active object takes the first transition whose condition holds (a trigger is
// consumed; a transition with no condition fires once the state has played its length), and calls
// OnStateEnter on the new state's behaviours. Play(state) enters a state at the next step. Nothing is
// animated. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private sealed class State
        {
            public string name;
            public float length;
            public StateMachineBehaviour[] behaviours;
        }

        private sealed class Transition
        {
            public string from;
            public string to;
            public string condition;
        }

        private List<State> states = new List<State>();
        private List<Transition> transitions = new List<Transition>();
        private HashSet<string> triggers = new HashSet<string>();
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private State current;
        private float stateTime;
        private string pendingPlay;

        /// <summary>Host call: adds a state that plays for length seconds, with its behaviours. The first state added is the default.</summary>
        public void AddState(string name, float length = 0f, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, length = length, behaviours = behaviours });
        }

        /// <summary>
        /// Host call: a transition from a state (null: from any state, itself included) to another. The
        /// condition is a trigger or bool parameter name ("!name": the bool is false); null means when
        /// the from state has played its length.
        /// </summary>
        public void AddTransition(string from, string to, string condition = null)
        {
            transitions.Add(new Transition { from = from, to = to, condition = condition });
        }

        public void SetTrigger(string name) { triggers.Add(name); }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { pendingPlay = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(current == null ? string.Empty : current.name);
        }

        private void Awake()
        {
            // An instantiated copy gets its own controller data rather than sharing the original's.
            states = new List<State>(states);
            transitions = new List<Transition>(transitions);
            triggers = new HashSet<string>(triggers);
            bools = new Dictionary<string, bool>(bools);
        }

        private void OnEnable()
        {
            EngineHost.FrameEnded -= Step;
            EngineHost.FrameEnded += Step;
        }

        private void OnDisable() { EngineHost.FrameEnded -= Step; }

        private void Step()
        {
            if (isDestroyed || !isActiveAndEnabled) { return; }
            if (current == null && states.Count > 0) { Enter(states[0]); }
            if (pendingPlay != null)
            {
                State played = states.FirstOrDefault(s => s.name == pendingPlay);
                pendingPlay = null;
                if (played != null) { Enter(played); return; }
            }
            stateTime += Time.deltaTime;
            foreach (Transition t in transitions)
            {
                if (t.from != null && (current == null || t.from != current.name)) { continue; }
                if (!ConditionHolds(t)) { continue; }
                State next = states.FirstOrDefault(s => s.name == t.to);
                if (next == null) { continue; }
                if (t.condition != null && triggers.Contains(t.condition)) { triggers.Remove(t.condition); }
                Enter(next);
                return;
            }
        }

        private bool ConditionHolds(Transition t)
        {
            if (t.condition == null) { return current != null && stateTime >= current.length; }
            if (t.condition.StartsWith("!")) { return !GetBool(t.condition.Substring(1)); }
            return triggers.Contains(t.condition) || GetBool(t.condition);
        }

        private void Enter(State state)
        {
            current = state;
            stateTime = 0f;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in state.behaviours)
            {
                try { b.OnStateEnter(this, info, 0); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public partial struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name) { return stateName == name; }
    }
}
