/*
 * The fever meter. The points of scored tricks fill it (AddScore) while fever may run (myActive);
 * once full, fever mode runs for myDuration seconds while the meter drains, then ends (EndFever
 * also ends it early). The meter's fill goes out as PM_GAME_FOCUSBAR (0 to 1), fever on and off as
 * PM_GUI_FOCUS_TOGGLE and PM_GAME_AIMING_LINE. The end of fever is flagged for the ScoreManager,
 * which restarts its combo timer and clears the flag.
 */
using UnityEngine;

public class Fever : MonoBehaviour
{
	public bool myActive = true;
	public int myMaxScore = 100;
	public float myDuration = 8f;

	private int myScore;
	private bool myInFever;
	private bool myTimeToEndFever;
	private float myTimeLeft;

	void Update()
	{
		if (!myInFever)
		{
			return;
		}

		myTimeLeft -= Time.deltaTime;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_FOCUSBAR, Mathf.Max(myTimeLeft, 0f) / myDuration);
		if (myTimeLeft <= 0f)
		{
			EndFever();
		}
	}

	public void AddScore(int aScore)
	{
		if (!myActive || myInFever)
		{
			return;
		}

		myScore = Mathf.Min(myScore + aScore, myMaxScore);
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_FOCUSBAR, (float)myScore / myMaxScore);
		if (myScore >= myMaxScore)
		{
			myInFever = true;
			myTimeLeft = myDuration;
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_FOCUS_TOGGLE, true);
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_AIMING_LINE, true);
			MasterAudio.PlaySound("FeverActivated");
			MasterAudio.PlaySound("InFeverMode");
		}
	}

	public void EndFever()
	{
		if (!myInFever)
		{
			return;
		}

		myInFever = false;
		myScore = 0;
		myTimeToEndFever = true;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_FOCUSBAR, 0f);
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_FOCUS_TOGGLE, false);
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_AIMING_LINE, false);
	}

	public bool GetIsActive()
	{
		return myInFever;
	}

	public bool GetTimeToEndFever()
	{
		return myTimeToEndFever;
	}

	public void SetTimeToEndFever(bool aBool)
	{
		myTimeToEndFever = aBool;
	}
}
