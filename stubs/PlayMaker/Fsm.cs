// Stand-in for PlayMaker: variables, events, states and actions of a state machine with no graph of its own; a host or test sets the state, adds actions to states and optional transitions, and reads the events sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    // A variable that an action field can point at. IsNone: the field is set to use a variable
    // but none is chosen.
    public class NamedVariable
    {
        public string Name { get; set; }
        public bool UseVariable { get; set; }
        public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
    }

    public class FsmBool : NamedVariable { public bool Value { get; set; } }
    public class FsmString : NamedVariable { public string Value { get; set; } = ""; }
    public class FsmVector3 : NamedVariable { public Vector3 Value { get; set; } }
    public class FsmGameObject : NamedVariable { public GameObject Value { get; set; } }
    public class FsmObject : NamedVariable { public UnityEngine.Object Value { get; set; } }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    public class FsmEvent
    {
        public FsmEvent(string name) { Name = name; }
        public string Name { get; }
    }

    public class FsmTransition
    {
        public string EventName { get; set; }
    }

    // Named variables of one FSM (or the global ones), made on first request so that a host can
    // preset them before the code reads them.
    public class FsmVariables
    {
        public static FsmVariables GlobalVariables { get; } = new FsmVariables();

        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
        public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }
        public FsmString FindFsmString(string name) { return Get<FsmString>(name); }

        T Get<T>(string name) where T : NamedVariable, new()
        {
            string key = typeof(T).Name + ":" + name;
            if (!variables.TryGetValue(key, out NamedVariable v)) variables[key] = v = new T { Name = name };
            return (T)v;
        }
    }

    public class FsmState
    {
        internal readonly List<FsmStateAction> actions = new List<FsmStateAction>();
        internal bool finishedSent;
        internal FsmState(string name) { Name = name; }

        public string Name { get; }
        // The action run last (entered or updated) in this state.
        public FsmStateAction ActiveAction { get; internal set; }
    }

    // The machine: states by name, the active and previous state, transitions by event.
    public class Fsm
    {
        readonly global::PlayMakerFSM owner;
        readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        readonly Dictionary<(string, string), string> transitions = new Dictionary<(string, string), string>();

        internal Fsm(global::PlayMakerFSM owner) { this.owner = owner; }

        public FsmState ActiveState { get; private set; }
        public FsmState PreviousActiveState { get; private set; }

        // Sends the event to the owning FSM (recorded there); a null event is ignored.
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) owner.SendEvent(fsmEvent.Name);
        }

        public void DoBreakError(string error) { Debug.LogError("FSM " + owner.name + " break: " + error); }

        public FsmState GetState(string name)
        {
            if (!states.TryGetValue(name, out FsmState s)) states[name] = s = new FsmState(name);
            return s;
        }

        internal void AddTransition(string fromState, string eventName, string toState)
        {
            transitions[(fromState ?? "", eventName)] = toState;
        }

        // Follows the transition for the event from the active state, else a global one.
        internal void OnEvent(string eventName)
        {
            string from = ActiveState == null ? "" : ActiveState.Name;
            if (transitions.TryGetValue((from, eventName), out string to) || transitions.TryGetValue(("", eventName), out to))
                SetState(to);
        }

        // Exits the active state's actions, then enters the new state's; when all its actions
        // finish, the event FINISHED follows its transition (if any).
        internal void SetState(string name)
        {
            FsmState old = ActiveState;
            if (old != null)
                foreach (FsmStateAction a in old.actions.ToList())
                {
                    old.ActiveAction = a;
                    a.OnExit();
                }
            PreviousActiveState = old;
            FsmState next = GetState(name);
            ActiveState = next;
            next.finishedSent = false;
            foreach (FsmStateAction a in next.actions) a.Finished = false;
            foreach (FsmStateAction a in next.actions.ToList())
            {
                if (ActiveState != next) return;
                next.ActiveAction = a;
                a.OnEnter();
            }
            CheckFinished(next);
        }

        internal void Update()
        {
            FsmState state = ActiveState;
            if (state == null) return;
            foreach (FsmStateAction a in state.actions.ToList())
            {
                if (ActiveState != state) return;
                if (a.Finished) continue;
                state.ActiveAction = a;
                a.OnUpdate();
            }
            CheckFinished(state);
        }

        internal void CheckFinished(FsmState state)
        {
            if (ActiveState != state || state.actions.Count == 0 || state.actions.Any(a => !a.Finished) || state.finishedSent) return;
            state.finishedSent = true;
            OnEvent("FINISHED");
        }
    }

    public class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public bool Finished { get; internal set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void OnUpdate() { }

        public void Finish()
        {
            Finished = true;
        }

        // Creates the variable fields left null, as PlayMaker's editor does for a new action.
        internal void FillVariables()
        {
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (typeof(NamedVariable).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(this) == null)
                    f.SetValue(this, Activator.CreateInstance(f.FieldType));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public ActionSectionAttribute(string section) { Section = section; }
        public string Section { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { Text = text; }
        public string Text { get; }
    }
}
