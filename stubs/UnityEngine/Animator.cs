// Stand-in for the Unity engine's Animator and StateMachineBehaviour. There are no animation
// clips: the host gives an animator the states its controller asset had (the parameter that
// starts each one, its length and the game's StateMachineBehaviours on it). Setting that
// parameter enters the state (OnStateEnter at once); OnStateExit runs in a later frame, when the
// state's time is over, in scaled time unless its update mode is UnscaledTime. A state of
// endless length (a loop) lasts until another is entered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float length;
        public bool IsName(string stateName) { return name == stateName; }
    }

    [Serializable]
    public class AnimatorState
    {
        public string name;
        /// <summary>The state it is entered from; none for any state.</summary>
        public string from;
        /// <summary>Entered when the animator first runs, without a parameter.</summary>
        public bool entry;
        /// <summary>The state its end leads to by itself; none to rest.</summary>
        public string next;
        public int parameter;
        /// <summary>The value the parameter must take; none for a trigger.</summary>
        public float? value;
        public float length;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class Animator : Behaviour
    {
        static Dictionary<int, string> names = new Dictionary<int, string>();
        static List<Animator> all = new List<Animator>();

        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        public List<AnimatorState> states = new List<AnimatorState>();
        [NonSerialized] Dictionary<int, float> parameters = new Dictionary<int, float>();
        [NonSerialized] List<KeyValuePair<int, float>> pending = new List<KeyValuePair<int, float>>();
        [NonSerialized] AnimatorState current;
        [NonSerialized] string lastState;
        [NonSerialized] bool enteredDefault;
        [NonSerialized] float elapsed;
        [NonSerialized] int enteredFrame;
        [NonSerialized] List<AnimatorState> exiting = new List<AnimatorState>();

        public Animator() { all.Add(this); }

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name) hash = unchecked(hash * 31 + c);
            names[hash] = name;
            return hash;
        }

        /// <summary>Host-side: a state of this animator's controller, entered when the parameter is
        /// set (to the value, if given); with no parameter, the entry state.</summary>
        public AnimatorState AddState(string stateName, string parameter, float? value, float length, params StateMachineBehaviour[] behaviours)
        {
            AnimatorState s = new AnimatorState { name = stateName, entry = parameter == null, parameter = parameter == null ? 0 : StringToHash(parameter), value = value, length = length, behaviours = behaviours.ToList() };
            states.Add(s);
            return s;
        }

        public string CurrentStateName { get { return current != null ? current.name : null; } }
        public string LastStateName { get { return lastState; } }

        public void SetTrigger(int id) { Set(id, float.NaN); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetBool(int id, bool value) { Set(id, value ? 1 : 0); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Set(id, value); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

        void Set(int id, float value)
        {
            if (!float.IsNaN(value)) parameters[id] = value;
            if (isActiveAndEnabled) Evaluate(id, value);
            else pending.Add(new KeyValuePair<int, float>(id, value));
        }

        void Evaluate(int id, float value)
        {
            List<AnimatorState> matching = states.Where(s => !s.entry && s.parameter == id && (float.IsNaN(value) ? s.value == null : s.value == value)).ToList();
            AnimatorState state = matching.FirstOrDefault(s => s.from != null && s.from == lastState) ?? matching.FirstOrDefault(s => s.from == null);
            if (state == null || state == current) return;
            Enter(state);
        }

        void Enter(AnimatorState state)
        {
            if (current != null) exiting.Add(current);
            current = state;
            lastState = state.name;
            elapsed = 0;
            enteredFrame = Time.frameCount;
            foreach (StateMachineBehaviour b in state.behaviours.ToList()) b.OnStateEnter(this, Info(state), 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return current != null ? Info(current) : new AnimatorStateInfo(); }

        static AnimatorStateInfo Info(AnimatorState s) { return new AnimatorStateInfo { name = s.name, length = s.length }; }

        internal static bool AnyRunning { get { return all.Any(a => a.isLive && a.isActiveAndEnabled && (a.current != null && !float.IsInfinity(a.current.length) || a.exiting.Count > 0 || a.pending.Count > 0 || !a.enteredDefault && a.states.Any(s => s.entry))); } }
        bool isLive { get { return !destroyed && gameObject != null && !gameObject.destroyed && !gameObject.isPrefab; } }

        internal static void UpdateAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToList())
                if (a.isLive && a.isActiveAndEnabled) a.Tick();
        }

        void Tick()
        {
            if (!enteredDefault)
            {
                enteredDefault = true;
                AnimatorState entry = states.FirstOrDefault(s => s.entry);
                if (entry != null) Enter(entry);
            }
            foreach (KeyValuePair<int, float> p in pending.ToList()) { pending.Remove(p); Evaluate(p.Key, p.Value); }
            foreach (AnimatorState s in exiting.ToList()) { exiting.Remove(s); Exit(s); }
            if (current == null || enteredFrame == Time.frameCount) return;
            elapsed += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (elapsed < current.length) return;
            AnimatorState done = current;
            current = null;
            Exit(done);
            if (done.next != null && !destroyed) Enter(states.First(st => st.name == done.next));
        }

        void Exit(AnimatorState s)
        {
            foreach (StateMachineBehaviour b in s.behaviours.ToList())
                if (!destroyed) b.OnStateExit(this, Info(s), 0);
        }
    }
}
