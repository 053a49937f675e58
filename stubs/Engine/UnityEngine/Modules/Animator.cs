// Stand-in for UnityEngine (Animation module): an Animator that runs a state machine from a controller the scene builder makes; no animation is played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// The scene builder's controller: named states, each with its StateMachineBehaviours.
    /// A trigger named "&lt;State&gt;Trigger" moves to that state, a bool "is&lt;State&gt;" set true moves
    /// to it and set false again returns to the state it came from. AddTransition adds other
    /// parameters (a trigger, or a bool set true) that move to a state, or gives a state's own
    /// trigger the only transitions it takes.
    /// </summary>
    public class AnimatorController : RuntimeAnimatorController
    {
        internal readonly List<string> states = new List<string>();
        internal readonly Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        internal readonly List<(string parameter, string from, string to)> transitions = new List<(string, string, string)>();

        /// <summary>The state entered first; the first added state when not set.</summary>
        public string defaultState { get; set; }

        /// <summary>Adds a state (or more behaviours to an existing one).</summary>
        public void AddState(string stateName, params StateMachineBehaviour[] stateBehaviours)
        {
            if (!behaviours.TryGetValue(stateName, out var list))
            {
                states.Add(stateName);
                behaviours[stateName] = list = new List<StateMachineBehaviour>();
            }
            if (stateBehaviours != null)
                list.AddRange(stateBehaviours);
        }

        /// <summary>A trigger, or a bool set true, named parameter moves from fromState (null: any state) to toState.</summary>
        public void AddTransition(string parameter, string toState, string fromState = null)
        {
            transitions.Add((parameter, fromState, toState));
        }

        internal bool HasState(string stateName)
        {
            return behaviours.ContainsKey(stateName);
        }

        internal StateMachineBehaviour[] GetBehaviours(string stateName)
        {
            return behaviours.TryGetValue(stateName, out var list) ? list.ToArray() : new StateMachineBehaviour[0];
        }

        internal string DefaultState => defaultState ?? (states.Count > 0 ? states[0] : null);

        // The state a parameter leads to from a state, or null.
        // A parameter with transitions of its own moves only by them.
        internal string Target(string parameter, string from)
        {
            bool own = false;
            foreach (var t in transitions)
            {
                if (t.parameter != parameter) continue;
                own = true;
                if ((t.from == null || t.from == from) && t.to != from)
                    return t.to;
            }
            if (own) return null;
            if (parameter.EndsWith("Trigger", StringComparison.Ordinal))
            {
                string name = parameter.Substring(0, parameter.Length - "Trigger".Length);
                if (name != from && HasState(name)) return name;
            }
            if (parameter.StartsWith("is", StringComparison.Ordinal))
            {
                string name = parameter.Substring(2);
                if (name != from && HasState(name)) return name;
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        /// <summary>True for the state's name or its path on the base layer ("Base Layer.&lt;name&gt;").</summary>
        public bool IsName(string name)
        {
            if (stateName == null || name == null) return false;
            return name == stateName || name == "Base Layer." + stateName;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Parameters and Play take effect at the animator's update, each frame after Update and
    /// before LateUpdate, one transition per update as a zero-length transition does. A transition
    /// enters the new state before it exits the old one (OnStateEnter, then OnStateExit), as Unity
    /// calls them; the animator's first update enters its default state.
    /// </summary>
    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        bool started;
        string current;
        string previous;
        string enteredByBool;
        string pendingPlay;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        // Parameter changes in order: a trigger (kept until a transition takes it) or a bool change.
        readonly List<(string parameter, bool isTrigger, bool value)> requests = new List<(string, bool, bool)>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                started = false;
                current = previous = enteredByBool = null;
                AnimatorUpdater.Ensure();
            }
        }

        public void Play(string stateName, int layer)
        {
            pendingPlay = stateName;
            AnimatorUpdater.Ensure();
        }

        public void SetTrigger(string name)
        {
            if (!requests.Exists(r => r.isTrigger && r.parameter == name))
                requests.Add((name, true, true));
            AnimatorUpdater.Ensure();
        }

        public void SetBool(string name, bool value)
        {
            bools.TryGetValue(name, out bool old);
            bools[name] = value;
            if (old == value) return;
            // A change undone before the update cancels out.
            int pending = requests.FindIndex(r => !r.isTrigger && r.parameter == name);
            if (pending >= 0) requests.RemoveAt(pending);
            else requests.Add((name, false, value));
            AnimatorUpdater.Ensure();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var ac = controller as AnimatorController;
            return new AnimatorStateInfo { stateName = current ?? ac?.DefaultState };
        }

        AnimatorController Controller => controller as AnimatorController;

        bool Runs => Controller != null && this != null && isActiveAndEnabled;

        // True while the next update would change something.
        internal bool HasWork()
        {
            if (!Runs) return false;
            var ac = Controller;
            if (!started) return ac.DefaultState != null || pendingPlay != null;
            if (pendingPlay != null) return true;
            foreach (var r in requests)
            {
                if (!r.isTrigger) return true;
                if (ac.Target(r.parameter, current) != null) return true;
            }
            return false;
        }

        internal void UpdateStateMachine()
        {
            if (!Runs) return;
            var ac = Controller;
            if (!started)
            {
                string first = pendingPlay ?? ac.DefaultState;
                pendingPlay = null;
                if (first == null) return;
                started = true;
                current = first;
                Enter(first);
                return;
            }
            if (pendingPlay != null)
            {
                string to = pendingPlay;
                pendingPlay = null;
                Go(to, null);
                return;
            }
            for (int i = 0; i < requests.Count; i++)
            {
                var r = requests[i];
                if (r.isTrigger)
                {
                    string to = ac.Target(r.parameter, current);
                    if (to == null) continue;
                    requests.RemoveAt(i);
                    Go(to, null);
                    return;
                }
                requests.RemoveAt(i);
                i--;
                if (r.value)
                {
                    string to = ac.Target(r.parameter, current);
                    if (to == null) continue;
                    Go(to, r.parameter);
                    return;
                }
                if (enteredByBool == r.parameter && previous != null)
                {
                    Go(previous, null);
                    return;
                }
            }
        }

        void Go(string to, string byBool)
        {
            string from = current;
            previous = from;
            current = to;
            enteredByBool = byBool;
            Enter(to);
            Exit(from);
        }

        void Enter(string state)
        {
            var info = new AnimatorStateInfo { stateName = state };
            foreach (var b in Controller.GetBehaviours(state))
            {
                try { b.OnStateEnter(this, info, 0); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Exit(string state)
        {
            if (state == null || Controller == null) return;
            var info = new AnimatorStateInfo { stateName = state };
            foreach (var b in Controller.GetBehaviours(state))
            {
                try { b.OnStateExit(this, info, 0); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    // Runs every animator's state machine once a frame, after Update and before LateUpdate.
    static class AnimatorUpdater
    {
        static bool registered;

        internal static void Ensure()
        {
            if (registered) return;
            registered = true;
            EngineHost.RegisterFrameCallback(Tick);
            EngineHost.RegisterPendingSource(Pending);
        }

        static void Tick()
        {
            foreach (var animator in Object.FindObjectsOfType<Animator>())
                animator.UpdateStateMachine();
        }

        static int Pending()
        {
            int n = 0;
            foreach (var animator in Object.FindObjectsOfType<Animator>())
                if (animator.HasWork()) n++;
            return n;
        }
    }
}
