/*
 * Runs a timed match as a small state machine driven by Postmaster messages. PM_GAME_INIT resets
 * the clock and flags, PM_GAME_START enters INGAME, and PM_GAME_LAST_CHANCE enters LAST_CHANCE.
 * Update hands each frame to the handler for the current state. INGAME counts time toward the
 * 60-second total, then waits for active balls to settle before TryEndGame sends the PlayMaker FSM
 * a "LastChance" event. LAST_CHANCE tracks one final ball, waits out an ending delay once it stops
 * or scores, and then EndGame writes the score and win flag into the current match info. myFSM is
 * only assigned on entering INGAME, so that state must come before any ending.
 */
using UnityEngine;

public class GameLogic : MonoBehaviour
{
	public BallController myBallController;
	public ScoreManager myScoreManager;

	private Ball myFinalBall;
	/// <summary>
	/// Seconds of match time added up by UpdateTime from Time.deltaTime. Entering LAST_CHANCE sets
	/// it to the total minus 10 (50 with the default 60), which leaves the last chance a ten-second
	/// clock.
	/// </summary>
	private float myGameElapsedTime;
	private PlayMakerFSM myFSM;
	/// <summary>
	/// Makes the countdown sound play at most once between PM_GAME_INIT resets.
	/// </summary>
	private bool countdownStarted;
	private float myEndingTimer;
	/// <summary>
	/// Set once the final ball is finished. myEndingTimer then counts up to myEndingDelay before
	/// the game ends.
	/// </summary>
	private bool myEnding;
	/// <summary>
	/// Comes from PM_LAST_CHANCE_CAM user data. While true, UpdateLastChance stops advancing the
	/// clock.
	/// </summary>
	private bool myLastShotCam;
	/// <summary>
	/// Mirrors the last value sent with PM_SET_CLOCK, so the message goes out only when the value
	/// changes.
	/// </summary>
	private bool myClock;
	/// <summary>
	/// Makes sure the fever end and the "TimeUp" FSM event fire once while balls are still moving
	/// after time runs out.
	/// </summary>
	private bool myTimeUp;
	private GameState myGameState = GameState.INACTIVE;

	private float myGameTotalTime = 60.0f;
	private float myEndingDelay = 1.50f;
	/// <summary>
	/// Also used as the FOV transition duration in CancelLastShotEffects.
	/// </summary>
	private const float mySlowmotionSpeed = 0.30f;

 	void Start ()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_START);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_INIT);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_LAST_CHANCE);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LAST_CHANCE_CAM);
	}

	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_START);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_INIT);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_LAST_CHANCE);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LAST_CHANCE_CAM);
	}

	void Update ()
	{
		switch (myGameState)
		{
			case GameState.INGAME:
				UpdateIngame();
				break;
			case GameState.LAST_CHANCE:
				UpdateLastChance();
				break;
			case GameState.FINAL_BALL:
				UpdateFinalBall();
				break;
		}
	}

	/// <summary>
	/// Once time is up, this calls myBallController.EndGame every frame. It ends the game only
	/// after no active balls remain.
	/// </summary>
	private void UpdateIngame()
	{
		if (myGameElapsedTime >= myGameTotalTime)
		{
			myBallController.EndGame();

			if (!myBallController.CheckForActiveBalls())
			{
				TryEndGame();
			}
			else if (!myTimeUp)
			{
				myScoreManager.myFever.EndFever();
				myFSM.SendEvent("TimeUp");
				myTimeUp = true;
			}
		}
		else
		{
			UpdateTime();
			myScoreManager.SetTime(myGameElapsedTime);

			float timeLeft = myGameTotalTime - myGameElapsedTime;

			// Example with a 60-second total: the clock shows while elapsed is 5 or less and again
			// from 45 onward (15 or less left). It is off in between.
			bool shouldClockBeOn = (timeLeft <= 15 || myGameElapsedTime <= 5);

			// Toggles only when the current flag and the desired flag differ.
			if (myClock && !shouldClockBeOn || !myClock && shouldClockBeOn)
			{
				SetClock(!myClock);
			}
		}
	}

	private void SetClock(bool anActivate)
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_SET_CLOCK, anActivate);
		myClock = anActivate;
	}

	private void UpdateTime()
	{
		myGameElapsedTime += Time.deltaTime;

		float timeLeft = myGameTotalTime - myGameElapsedTime;

		// Clamped so the GUI never gets a negative value; for example, elapsed 60.02 sends 0.
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_TIME_LEFT, Mathf.Max(timeLeft, 0));

		if (!countdownStarted && timeLeft < 10)
		{
			countdownStarted = true;
			MasterAudio.PlaySound("MatchOverCountdown");
		}
	}

	/// <summary>
	/// While the final ball is not yet active, the clock runs, and a cancel or expiry ends the game
	/// at once. The finish checks below run every frame regardless.
	/// </summary>
	private void UpdateLastChance()
	{
		if (!myFinalBall.GetIsActive())
		{
			if (myBallController.GetCanceled() || myGameElapsedTime >= myGameTotalTime)
			{
				TryEndGame();
				return ;
			}

			if (!myLastShotCam)
			{
				UpdateTime();
				myScoreManager.SetTime(70.0f);
			}
		}

		// Time.deltaTime is scaled by Time.timeScale, so any slow motion stretches this delay in
		// real time.
		if (myEnding)
		{
			if (myEndingTimer >= myEndingDelay)
			{
				myEndingTimer = 0;
				myEnding = false;
				TryEndGame();
			}
			else
			{
				myEndingTimer += Time.deltaTime;
			}
		}
		else if (!myFinalBall.gameObject.activeSelf || CheckBallDeath() || myFinalBall.myLastChanceScore)
		{
			if (!myBallController.GetCanceled())
			{
				CancelLastShotEffects();
			}

			myEnding = true;
		}
	}

	private void UpdateFinalBall()
	{
		if (CheckBallDeath())
		{
			TryEndGame();
		}
	}

	/// <summary>
	/// Finished means speed under 3, height under 2 and still active. For example, a ball rolling
	/// at 2.5 at y 0.5 qualifies, but one at y 4 does not.
	/// </summary>
	private bool CheckBallDeath()
	{
		return	myFinalBall.GetComponent<Rigidbody>().velocity.magnitude < 3.0f &&
				myFinalBall.GetComponent<Rigidbody>().position.y < 2 &&
				myFinalBall.GetIsActive();
	}

	/// <summary>
	/// Runs the entry actions first and sets myGameState last, so the new handler starts on the
	/// next Update.
	/// </summary>
	private void EnterState(GameState aState)
	{
		switch(aState)
		{
	        case GameState.INGAME:
			myFSM = RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INGAME);
			myBallController.StartGame();
			break;
	        case GameState.LAST_CHANCE:
			myGameElapsedTime = myGameTotalTime - 10;
			myBallController.ActivateLastChance();
			// UpdateLastChance and CheckBallDeath dereference this ball on every frame.
			myFinalBall = myBallController.GetCurrentBall();
			myFinalBall.SetIsLastChance();

			int playerScore = myScoreManager.GetPlayerScore();
			MatchInfo matchInfo = RootSingleton.instance.CurrentMatchInfo;
			// A tie counts as not lost, because the opponent must be strictly ahead.
			matchInfo.myLostBeforeLastChance = RootSingleton.instance.CurrentMatchInfo.myOpponentScore > playerScore;

			// TryEndGame's LAST_CHANCE branch turns fever back on before EndGame.
			myScoreManager.myFever.myActive = false;
			break;
	        case GameState.FINAL_BALL:
			myScoreManager.myFever.EndFever();
			myBallController.EndGame();

			Time.timeScale = mySlowmotionSpeed;

			CameraMessage cameraMessage = new CameraMessage(true, false);
			cameraMessage.myTarget = myFinalBall.gameObject;

			Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_FOLLOW_OBJECT, cameraMessage);
			break;
		}

		myGameState = aState;
	}

	private void ActivateLastChance()
	{
		myBallController.EndGame();

		EnterState(GameState.LAST_CHANCE);
	}

	private void CancelLastShotEffects()
	{
	        Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_CANCEL_FOLLOW_OBJECT, 0.0f);

		CameraFOVMessage argsFov = new CameraFOVMessage();
		argsFov.myDuration = mySlowmotionSpeed;
		argsFov.myTargetFOV = 50;

		Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_FOV, argsFov);

		CameraEffectMsg cameraEffectMsg = new CameraEffectMsg();
		cameraEffectMsg.myCameraEffect = CameraEffect.CE_CLEAR_ALL;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_EFFECTS, cameraEffectMsg);
	}

	/// <summary>
	/// Each state has its own ending. INGAME goes INACTIVE right away so UpdateIngame stops before
	/// the FSM event is sent. LAST_CHANCE restores normal time and finishes the match.
	/// </summary>
	private void TryEndGame()
	{
		switch (myGameState)
		{
	        case GameState.INGAME:
			myScoreManager.CompleteCombo();
			myScoreManager.myFever.EndFever();

			myGameState = GameState.INACTIVE;

			myFSM.SendEvent("LastChance");
			break;
    		case GameState.LAST_CHANCE:
			Time.timeScale = 1.0f;

			Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_CANCEL_FOLLOW_OBJECT, 0.0f);

			myScoreManager.myFever.myActive = true;
			EndGame();
			myFSM.SendEvent("FinishLastChance");
			break;
    		case GameState.FINAL_BALL:
			Time.timeScale = 1.0f;

			Postmaster.GetInstance().SendMessage(PMMessageType.PM_CAMERA_CANCEL_FOLLOW_OBJECT, 0.0f);

			myScoreManager.myFever.EndFever();
			myScoreManager.CompleteCombo();
			break;
		}
	}

	/// <summary>
	/// Adds the score to the player's average, completes the recording and fills match info. A win
	/// needs a strictly higher score, so a tie is a loss.
	/// </summary>
	private void EndGame()
	{
		MatchInfo matchInfo = RootSingleton.instance.CurrentMatchInfo;

		myScoreManager.myFever.EndFever();
		myScoreManager.CompleteCombo();
		RootSingleton.instance.CurrentPlayer.myAverage.AddScore(myScoreManager.GetPlayerScore());

		myScoreManager.CompleteMatchRecording();

		matchInfo.myPlayerScore = myScoreManager.GetPlayerScore();
		matchInfo.myPlayerWonFlag = matchInfo.myPlayerScore > matchInfo.myOpponentScore;

		myGameState = GameState.INACTIVE;
		myBallController.EndGame();
	}

	/// <summary>
	/// Takes the last ball only if it is above height 3 and not kinematic, and marks it as the last
	/// ball.
	/// </summary>
	private bool CheckForFinalBallMode()
	{
		Ball ball = myBallController.GetLastBall();

		if (ball != null)
		{
		        if (ball.gameObject.transform.position.y > 3 && !ball.GetComponent<Rigidbody>().isKinematic)
		        {
				myFinalBall = ball;
				myFinalBall.SetIsLastBall(true);

				return true;
		        }
		}

		return false;
	}

    private void ReceiveMessage(EventMessage aMessage)
    {
        if (aMessage.PMMessageType == PMMessageType.PM_GAME_INIT)
        {
		myGameElapsedTime = 0;
		myScoreManager.Reset();
		myClock = false;
		myTimeUp = false;
		myEnding = false;
		myEndingTimer = 0;
		countdownStarted = false;

		// Sends the full total so the GUI shows 60 before the match starts.
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_TIME_LEFT, myGameTotalTime);
	}
	else if (aMessage.PMMessageType == PMMessageType.PM_GAME_START)
	{
		EnterState(GameState.INGAME);
	}
	else if (aMessage.PMMessageType == PMMessageType.PM_GAME_LAST_CHANCE)
	{
		ActivateLastChance();
	}
	else if (aMessage.PMMessageType == PMMessageType.PM_LAST_CHANCE_CAM)
	{
		// A payload that is not a bool throws InvalidCastException.
		myLastShotCam = (bool) aMessage.UserData;
	}
    }
}
