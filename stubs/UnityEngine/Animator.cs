// Stand-in for the engine's (UnityEngine) Animator. The host declares its states (AddState), each
// with a length, timed events (sent like SendMessage to the animator's object), timed sprites and
// other timed property changes of the object (as a clip animates, say, a collider's enabled).
// The first state is the default: entered on enable, and returned to when a state's length has
// passed, unless that state holds or names the state that follows it (an exit transition).
// Play enters a state at once. Triggers take effect at the animator's next update: of the states
// that the pending triggers name, the one declared first is entered (as an Any State's ordered
// transitions would), and the pending triggers are used up; a trigger naming no state is only
// remembered until then. A final state (a death) has no way out: triggers no longer leave it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public sealed class State
        {
            internal readonly string name;
            internal readonly float length;
            internal readonly bool hold;
            internal string next;
            internal bool final;
            internal readonly List<(float time, string function)> events = new List<(float, string)>();
            internal readonly List<(float time, Action<GameObject> change)> changes = new List<(float, Action<GameObject>)>();

            internal State(string name, float length, bool hold)
            {
                this.name = name;
                this.length = length;
                this.hold = hold;
            }

            /// <summary>An animation event: calls the function at that time of the state.</summary>
            public State On(float time, string function)
            {
                events.Add((time, function));
                return this;
            }

            /// <summary>When the state's length has passed, this state follows instead of the default.</summary>
            public State Then(string nextState)
            {
                next = nextState;
                return this;
            }

            /// <summary>A state with no way out (a death): triggers no longer leave it, and it holds.</summary>
            public State Final()
            {
                final = true;
                return this;
            }

            /// <summary>Sets the object's sprite at that time of the state.</summary>
            public State Shows(float time, Sprite sprite) => Does(time, go =>
            {
                var renderer = go.GetComponent<SpriteRenderer>();
                if (renderer != null) renderer.sprite = sprite;
            });

            /// <summary>An animated property: the change is made to the animator's object at that time.</summary>
            public State Does(float time, Action<GameObject> change)
            {
                changes.Add((time, change));
                return this;
            }
        }

        [SerializeField] private List<State> states = new List<State>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private State current;
        private float stateTime, lastTime;

        /// <summary>Host side: declares a state; the first one is the default.</summary>
        public State AddState(string name, float length, bool hold = false)
        {
            var state = new State(name, length, hold);
            states.Add(state);
            return state;
        }

        /// <summary>The name of the state it is in.</summary>
        public string CurrentState => current?.name;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)(hash == 0 ? 1 : hash);
            }
        }

        private State Find(int hash) => states.FirstOrDefault(s => StringToHash(s.name) == hash);

        public bool HasState(int layerIndex, int stateID) => Find(stateID) != null;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0)
        {
            State state = Find(stateNameHash);
            if (state != null) Enter(state, normalizedTime * state.length);
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => triggers.Add(id);

        public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);

        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => bools.TryGetValue(StringToHash(name), out bool v) && v;

        internal override void EngineEnable()
        {
            triggers.Clear();
            if (states.Count > 0) Enter(states[0], 0);
        }

        private void Enter(State state, float time)
        {
            current = state;
            stateTime = time;
            lastTime = time - 1e-4f;
        }

        internal void Tick(float deltaTime)
        {
            if (current == null || deltaTime <= 0) return;
            State triggered = current.final ? null : states.FirstOrDefault(s => triggers.Contains(StringToHash(s.name)));
            if (triggered != null)
            {
                triggers.Clear();
                Enter(triggered, 0);
            }
            State state = current;
            stateTime += deltaTime;
            float from = lastTime, to = stateTime;
            lastTime = stateTime;

            foreach (var key in state.changes.Where(k => k.time > from && k.time <= to).ToArray()) key.change(gameObject);
            foreach (var e in state.events.Where(e => e.time > from && e.time <= to).OrderBy(e => e.time).ToArray())
            {
                if (destroyed || current != state || !gameObject.activeInHierarchy) return;
                foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray())
                    Engine.Send(mb, e.function);
            }
            if (current == state && to >= state.length && !state.hold && !state.final)
                Enter(states.FirstOrDefault(s => s.name == state.next) ?? states[0], 0);
        }
    }
}
