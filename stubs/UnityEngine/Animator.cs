// A stand-in of the Unity engine (no rendering, no audio device): an Animator plays named states of a set length
// (registered by the host with AddState), fires their animation events and tells its state machine behaviours.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        class State
        {
            public float length;
            public AnimationEvent[] events;
        }

        const string kIdle = "Idle";
        readonly Dictionary<string, State> states = new Dictionary<string, State> { [kIdle] = new State { events = new AnimationEvent[0] } };
        readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        string current = kIdle, pending;
        float stateTime;

        public void AddState(string name, float length, params AnimationEvent[] events) =>
            states[name] = new State { length = length, events = events };

        public void AddBehaviour(StateMachineBehaviour behaviour) => behaviours.Add(behaviour);

        public void Play(string stateName) => pending = stateName;

        // A trigger with no state of its name passes at once.
        public void SetTrigger(string name)
        {
            if (states.ContainsKey(name))
                pending = name;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = current };

        internal void Advance()
        {
            if (pending != null)
            {
                var next = pending;
                pending = null;
                if (states.ContainsKey(next))
                    Enter(next);
                return;
            }
            if (current == kIdle)
                return;
            var state = states[current];
            float old = stateTime;
            stateTime += Time.deltaTime;
            Fire(state.events.Where(e => e.time > old && e.time <= stateTime));
            // Unlike Unity, where transitions in the controller decide what follows, every
            // registered state here returns to Idle once its length has run.
            if (stateTime >= state.length)
                Enter(kIdle);
        }

        void Enter(string name)
        {
            var old = GetCurrentAnimatorStateInfo(0);
            current = name;
            stateTime = 0;
            var info = GetCurrentAnimatorStateInfo(0);
            // Exit and enter reach every added behaviour on every change, Idle included, always
            // with layer 0, whereas Unity calls only the behaviours on the states involved.
            foreach (var b in behaviours.ToArray())
                World.Call(() => b.OnStateExit(this, old, 0));
            foreach (var b in behaviours.ToArray())
                World.Call(() => b.OnStateEnter(this, info, 0));
            if (name != kIdle)
                Fire(states[name].events.Where(e => e.time <= 0));
        }

        void Fire(IEnumerable<AnimationEvent> events)
        {
            foreach (var e in events.ToArray())
                gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
