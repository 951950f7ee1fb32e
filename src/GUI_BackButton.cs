/*
 * Back button whose root slides along local x between -70 (in) and -140 (out), driven by
 * Postmaster messages and clicks. PM_BACKBUTTON_ACTIVATE toggles the click collider, PM_TOPBAR_SET
 * snaps the position without a tween, and PM_CHECK_BACK_BUTTON tweens it in. A click sends "Back"
 * either to the main flow FSM or to the topbar FSM, depending on the topbar's state, and tweens
 * the button out when the in-game FSM sits on its end screen. Start publishes the component to a
 * PlayMaker global and caches the topbar FSM that clicks depend on.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections;

public class GUI_BackButton : GUI_BaseItem
{

    /// <summary>
    /// Cached in Start and read on every click, so Start must have run before the first click.
    /// </summary>
    private PlayMakerFSM myTopbarFsm;
    public GameObject myRoot;
    private Transform myRootTransform;
    private BoxCollider myBoxCollider;
    /// <summary>
    /// Guard for the tweens: true makes MoveOut a no-op and false makes MoveIn a no-op, so a
    /// repeated request never restarts an animation.
    /// </summary>
    private bool myIsMovedOut = true;

    private void Awake()
    {
        myRootTransform = myRoot.transform;
        myBoxCollider = GetComponent<BoxCollider>();
        myRootTransform.localPosition = new Vector3(-70f, 0f, 0f);

        // These two subscriptions last from Awake to OnDestroy, so they are received even while
        // the object is disabled.
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_BACKBUTTON_ACTIVATE);
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_TOPBAR_SET);
    }

    private void OnDestroy()
    {
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_BACKBUTTON_ACTIVATE);
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_TOPBAR_SET);
    }

    private void OnEnable()
    {
        // The check-back subscription only exists while enabled, so a disabled button is never
        // tweened in.
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_CHECK_BACK_BUTTON);
    }

    private void OnDisable()
    {
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_CHECK_BACK_BUTTON);
    }

    private void ReceiveMessage(EventMessage aMessage)
    {
        if (aMessage.PMMessageType == PMMessageType.PM_CHECK_BACK_BUTTON)
        {
            MoveIn();
        }
        else if (aMessage.PMMessageType == PMMessageType.PM_BACKBUTTON_ACTIVATE)
        {
            // Fetches the collider again if the cached reference is null.
            if (myBoxCollider == null)
            {
                myBoxCollider = GetComponent<BoxCollider>();
            }

            // UserData must be a boxed bool here; any other type makes the cast throw.
            bool lEnabled = (bool)aMessage.UserData;
            myBoxCollider.enabled = lEnabled;
        }
        else if (aMessage.PMMessageType == PMMessageType.PM_TOPBAR_SET)
        {
            bool lIdle = (bool)aMessage.UserData;
            // Idle true gives x = -70 with the flag false (in); idle false gives x = -140 with the
            // flag true (out). The move is an instant snap.
            myIsMovedOut = !lIdle;

            float lX = (lIdle) ? -70f : -140f;

            myRootTransform.localPosition = new Vector3(lX, 0f, 0f);
        }
    }

    private void Start()
    {
        // Stores this component in the PlayMaker global object "BackButton" so FSM actions can
        // reach it.
        FsmObject theObject = FsmVariables.GlobalVariables.GetFsmObject("BackButton");
        theObject.Value = this;

        myTopbarFsm = RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_TOPBAR);
    }

    public void Reset()
    {}

    private void OnClick()
    {
        PlayMakerFSM lFsm = RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN);

        // While the topbar is in "TopbarIdle", Back goes to the main flow; otherwise the topbar
        // FSM receives it.
        if (myTopbarFsm.ActiveStateName == "TopbarIdle")
        {
            if (lFsm != null)
            {
                lFsm.SendEvent("Back");
            }
        }
        else
        {
            myTopbarFsm.SendEvent("Back");
        }

        // After the Back event is sent, an in-game FSM in "Endscreen" makes the button slide away.
        PlayMakerFSM ingameFSM = RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INGAME);
        if (ingameFSM != null && ingameFSM.ActiveStateName == "Endscreen")
        {
            MoveOut();
        }
    }

    private void CheckToMoveOut()
    {
        PlayMakerFSM lFsm = RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN);

        if (myTopbarFsm.ActiveStateName == "ToIdle")
        {
            if (lFsm != null)
            {
                if (lFsm.ActiveStateName != "WelcomeScreen")
                {
                    return;
                }
            }
        }
        else
        {
            if (lFsm != null)
            {
                if (lFsm.ActiveStateName == "MapToWelcome_Tween")
                {
                    return;
                }
            }
        }
    }

    private void MoveOut()
    {
        if (myIsMovedOut == true)
        {
            return;
        }

        myIsMovedOut = true;

        // Snaps to -70 before tweening, so each move-out animates the full 70 units to -140 over
        // 0.3 s in local space.
        myRootTransform.localPosition = new Vector3(-70f, 0f, 0f);

        Hashtable lParams = new Hashtable();
        lParams.Add("position", new Vector3(-140f, 0f, 0f));
        lParams.Add("time", 0.3f);
        lParams.Add("islocal", true);

        iTween.MoveTo(myRoot, lParams);
    }

    private void MoveIn()
    {
        if (myIsMovedOut == false)
        {
            return;
        }

        myIsMovedOut = false;

        // Mirrors MoveOut: snaps to -140, then tweens 70 units back to -70 over 0.3 s.
        myRootTransform.localPosition = new Vector3(-140f, 0f, 0f);

        Hashtable lParams = new Hashtable();
        lParams.Add("position", new Vector3(-70f, 0f, 0f));
        lParams.Add("time", 0.3f);
        lParams.Add("islocal", true);

        iTween.MoveTo(myRoot, lParams);
    }

}
