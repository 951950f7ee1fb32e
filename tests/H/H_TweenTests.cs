/*
 * Runs VDGUI_iTweenMove inside a PlayMakerFSM built by Enter: a Before state holds the chosen
 * previous action, Go leads into Move, and FINISHED leads to Done. Move sets up the action to move
 * its target to (5, 0, 0) in 0.5 s and to send Moved when it finishes. The tests check which
 * object moves, depending on the previous state's action, and what leaving the Move state does to
 * the tween and to the FSM.
 */
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// H12: the tween action as PlayMaker runs it, with the previous state's action choosing the target.
public class H_TweenTests : H_Base
{
    static VDGUI_iTweenMove Move(GameObject target, bool usePrevious)
    {
        VDGUI_iTweenMove move = new VDGUI_iTweenMove();
        // Reset fills the action with default values, so it must come before the assignments that
        // override them.
        move.Reset();
        move.gameObject = target;
        move.usePreviousStateGameObject = new FsmBool { Value = usePrevious };
        move.vectorPosition = new FsmVector3 { Value = new Vector3(5f, 0f, 0f) };
        move.time = 0.5f;
        move.finishEvent = new FsmEvent("Moved");
        return move;
    }

    static PlayMakerFSM Enter(FsmStateAction previous, VDGUI_iTweenMove move)
    {
        // The state is set to Before before Go is sent, so when Move is entered, Before is its
        // previous state.
        PlayMakerFSM fsm = new GameObject("Flow").AddComponent<PlayMakerFSM>();
        fsm.AddAction("Before", previous);
        fsm.AddAction("Move", move);
        fsm.AddTransition("Before", "Go", "Move");
        fsm.AddTransition("Move", "FINISHED", "Done");
        fsm.SetState("Before");
        fsm.SendEvent("Go");
        return fsm;
    }

    [Theory]
    [InlineData(typeof(GUI_MasterScreen))]
    [InlineData(typeof(GUI_MapScreen))]
    public void AfterAMasterOrMapScreenNothingMoves(Type previous)
    {
        // After one of these screens, the move does nothing and never finishes. After 30 frames
        // the state is still Move, there is no iTweenFSMEvents helper, and the panel is still at
        // the origin.
        GameObject panel = new GameObject("Panel");
        PlayMakerFSM fsm = Enter((FsmStateAction)Activator.CreateInstance(previous), Move(panel, true));

        EngineHost.Run(30);

        Assert.Equal("Move", fsm.ActiveStateName);
        Assert.Null(panel.GetComponent<iTweenFSMEvents>());
        Assert.Equal(Vector3.zero, panel.transform.localPosition);
    }

    // Another previous action: error logged, the inspector object is used, activated and moved.
    [Fact]
    public void AfterAnotherActionTheInspectorObjectMoves()
    {
        // The panel starts inactive; activateOnStart switches it on as soon as Move is entered,
        // before any frame runs.
        GameObject panel = Scene.Inactive("Panel", null);
        VDGUI_iTweenMove move = Move(panel, true);
        move.activateOnStart = new FsmBool { Value = true };
        PlayMakerFSM fsm = null;

        // A plain FsmStateAction as the previous action gets an error logged, and the object set
        // on the action is moved instead.
        string log = Logged(() => fsm = Enter(new FsmStateAction(), move));
        Assert.Contains("ERROR: If usePreviousStateGameObject is true", log);
        Assert.True(panel.activeSelf);

        // Done is reached through FINISHED after Moved has been sent.
        EngineHost.RunUntil(() => fsm.ActiveStateName == "Done", 60);
        Assert.Contains("Moved", fsm.sentEvents);
        Near(new Vector3(5f, 0f, 0f), panel.transform.localPosition);
    }

    // A loop that must not finish keeps the state; leaving the state stops the move.
    [Fact]
    public void LoopNeverFinishesAndExitStopsIt()
    {
        GameObject panel = new GameObject("Panel");
        VDGUI_iTweenMove move = Move(panel, false);
        // The looping tween never completes, so neither Moved nor FINISHED fires.
        move.loopType = iTween.LoopType.loop;
        PlayMakerFSM fsm = Enter(new FsmStateAction(), move);

        EngineHost.Run(40);
        Assert.Equal("Move", fsm.ActiveStateName);
        Assert.DoesNotContain("Moved", fsm.sentEvents);

        // One frame after the state change, no tween is left on the panel and the helper component
        // is gone.
        fsm.SetState("Done");
        EngineHost.Step();
        Assert.Equal(0, iTween.Count(panel));
        Assert.Null(panel.GetComponent<iTweenFSMEvents>());
    }

    // With stopOnExit false the move goes on after exit, but no longer reaches the FSM.
    [Fact]
    public void ExitWithStopOnExitOffLetsTheMoveEndUnheard()
    {
        GameObject panel = new GameObject("Panel");
        VDGUI_iTweenMove move = Move(panel, false);
        move.stopOnExit = new FsmBool { Value = false };
        PlayMakerFSM fsm = Enter(new FsmStateAction(), move);
        // One frame lets the tween start before the state is left.
        EngineHost.Step();

        fsm.SetState("Elsewhere");
        EngineHost.Run(30);

        Near(new Vector3(5f, 0f, 0f), panel.transform.localPosition);
        // The panel still reaches (5, 0, 0), but Moved is not recorded, because the FSM has
        // already left Move.
        Assert.DoesNotContain("Moved", fsm.sentEvents);
    }
}
