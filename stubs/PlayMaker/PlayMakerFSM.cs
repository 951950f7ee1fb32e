// Stand-in for PlayMaker's FSM component: keeps its variables, records the events sent to it and its active state name; the states' actions and transitions are set by the host (the FSM's graph is scene content).
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    readonly FsmVariables variables = new FsmVariables();
    Fsm fsm;

    // Every event sent, oldest first (by code, by actions through Fsm.Event, by the host).
    public readonly List<string> sentEvents = new List<string>();

    public FsmVariables FsmVariables { get { return variables; } }
    public Fsm Fsm { get { return fsm ?? (fsm = new Fsm(this)); } }
    public string ActiveStateName { get { return Fsm.ActiveState == null ? "" : Fsm.ActiveState.Name; } }
    public string LastEvent { get { return sentEvents.Count == 0 ? null : sentEvents[sentEvents.Count - 1]; } }

    // Records the event and follows a transition added for it, if any.
    public void SendEvent(string eventName)
    {
        sentEvents.Add(eventName);
        Fsm.OnEvent(eventName);
    }

    // Makes the state active: OnExit of the old state's actions, then OnEnter of the new one's.
    public void SetState(string stateName) { Fsm.SetState(stateName); }

    // Adds an action to a state (its null variable fields are created, as PlayMaker's editor does).
    public void AddAction(string stateName, FsmStateAction action)
    {
        action.Fsm = Fsm;
        action.FillVariables();
        Fsm.GetState(stateName).actions.Add(action);
    }

    // On the event, from the state (null: from any state) go to another state.
    public void AddTransition(string fromState, string eventName, string toState)
    {
        Fsm.AddTransition(fromState, eventName, toState);
    }

    // OnUpdate of the active state's unfinished actions, once a frame while enabled.
    void Update() { Fsm.Update(); }
}
