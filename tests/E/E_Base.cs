using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Base of area E's tests: a court loaded by the betting flow, helpers for the bus,
// the flows and the player's swipes (E_Shooter, the player's finger on the loaded court); the
// input starts and ends released.
public abstract class E_Base : GameTest
{
    protected E_Base() { ResetInput(); }

    public override void Dispose()
    {
        ResetInput();
        base.Dispose();
    }

    static void ResetInput()
    {
        Input.mouseButtonPressed = Input.mouseButtonHeld = Input.mouseButtonReleased = false;
        Input.mousePosition = Vector3.zero;
        Input.releasedKeys.Clear();
        Input.axes.Clear();
    }

    protected static PlayMakerFSM Ingame { get { return Scene.Flows[GUI_FlowFsm.FSM_INGAME]; } }

    // The game started and a court loaded by the betting flow, with its match running.
    protected static void StartMatch()
    {
        StartGame();
        Flow(GUI_FlowFsm.FSM_BETTING).SendEvent("LoadGame");
        Until(() => Ingame.ActiveStateName == "Ingame");
    }

    // The player's finger on the loaded court (put on the court's managers when first asked for).
    protected static E_Shooter Shooter
    {
        get
        {
            E_Shooter shooter = Scene.Balls.GetComponent<E_Shooter>();
            if (shooter == null)
            {
                shooter = Scene.Balls.gameObject.AddComponent<E_Shooter>();
                shooter.myController = Scene.Balls;
            }
            return shooter;
        }
    }

    // A swipe of the player's finger that scores (aim 0) or misses (aim 0.3); returns once the
    // ball has left the hand.
    protected static Ball Shoot(float aim = 0f)
    {
        Ball ball = Scene.Balls.GetCurrentBall();
        Shooter.Swipe(Shooter.ShotSwipe(aim));
        Until(() => ball.GetIsActive(), 10);
        return ball;
    }

    // Tricks as a scored ball sends them.
    protected static void AddTricks(params int[] scores)
    {
        List<TrickBase> tricks = new List<TrickBase>();
        foreach (int score in scores) tricks.Add(new TrickBase(Tricks.CLEAN_SHOT, score, 10));
        Send(PMMessageType.PM_GAME_ADD_TRICK, tricks);
    }
}

// The player's finger on the court: a swipe is a press, a drag and a release over three frames.
// ShotSwipe works out the swipe that drops the waiting ball through the hoop (aim 0) or sends it
// past (aim: sideways share of the screen width). With myAuto it shoots every myEvery seconds,
// every fourth shot aimed wide.
public class E_Shooter : MonoBehaviour
{
    public BallController myController;
    public bool myAuto;
    public float myEvery = 1.2f;

    int myStep;
    int myShots;
    float myWait;
    Vector3 mySwipe;

    public void Swipe(Vector3 swipe)
    {
        mySwipe = swipe;
        myStep = 1;
    }

    public Vector3 ShotSwipe(float aim)
    {
        Ball ball = myController.GetCurrentBall();
        Vector3 from = ball.transform.position, hoop = myController.myHoop.position;
        float d = new Vector2(hoop.x - from.x, hoop.z - from.z).magnitude;
        float a = myController.myShootAngle * Mathf.PI / 180f, cos = Mathf.Cos(a);
        float speed = Mathf.Sqrt(ball.myGravity * d * d / (2f * cos * cos * (d * Mathf.Sin(a) / cos - (hoop.y - from.y))));
        return new Vector3(aim * Screen.width, speed / myController.myMaxForce * Screen.height, 0f);
    }

    void Update()
    {
        Input.mouseButtonPressed = false;
        Input.mouseButtonReleased = false;
        switch (myStep)
        {
            case 1:
                Input.mousePosition = new Vector3(Screen.width / 2, 100f, 0f);
                Input.mouseButtonPressed = Input.mouseButtonHeld = true;
                myStep = 2;
                return;
            case 2:
                Input.mousePosition += mySwipe;
                myStep = 3;
                return;
            case 3:
                Input.mouseButtonHeld = false;
                Input.mouseButtonReleased = true;
                myStep = 0;
                return;
        }
        if (!myAuto || myController.GetCurrentBall() == null) return;
        myWait += Time.deltaTime;
        if (myWait < myEvery) return;
        myWait = 0f;
        myShots++;
        Swipe(ShotSwipe(myShots % 4 == 0 ? 0.3f : 0f));
    }
}
