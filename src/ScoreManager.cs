/*
 * Scores trick combos and records each match's score timeline. Every PM_GAME_ADD_TRICK message
 * adds trick points to the running combo, and after the first trick it raises the multiplier by
 * one. Update closes the combo when no trick arrives within a window that narrows as the combo
 * grows, and banks combo score times multiplier. Each trick also logs the running score against
 * the elapsed game time, and CompleteMatchRecording appends that log to a saved list of the last
 * ten matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
	public OpponentManager myOpponentManager;
	public Fever myFever;

	/// <summary>
	/// Persisted under MatchScoreList; each entry maps a running score, as a string, to the game
	/// time at which it was reached.
	/// </summary>
	private List<Dictionary<string, object>> myMatchScoreList = new List<Dictionary<string, object>>();
	private Dictionary<string, object> myCurrentMatchScores = new Dictionary<string, object>();

	private string myTrickString = string.Empty;
	private const int myMultiplierIncr = 1;
	public float myMinTime;
	public float myMaxTime;

	private float myTimeSinceLastTrick;
	private int myMultiplier;
	private int myPlayerScore;

	private int myComboCounter;
	private int myComboScore;
	
	private bool myIsActive = false;

	public float myGameTimeElapsed;
	
	// Use this for initialization
	void Start ()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_ADD_TRICK);
		Load();
		RootSingleton.instance.myScoreManager = this;
		Reset();
	}

	private void Load()
	{
		List<object> savedMatches = NordeRen.UserPrefs.GetList("MatchScoreList");
		if (savedMatches != null)
		{
			myMatchScoreList.Clear();
			for (int i = 0; i < savedMatches.Count; i++)
			{
				myMatchScoreList.Add((Dictionary<string, object>)savedMatches[i]);
			}
		}
		else
		{
			myMatchScoreList.Clear();
			CustomUtility.Log("NO MATCHSCORELIST FOUND: CREATING NEW");
		}
	}

	private void Save()
	{
		NordeRen.UserPrefs.SetListDictionary("MatchScoreList", myMatchScoreList);
		NordeRen.UserPrefs.Save();
		CustomUtility.Log("Match Recording Saved");
	}

	public void SetTime(float aTime)
	{
		myGameTimeElapsed = aTime;
	}
	
	// Setsup the ScoreManager for a new game
	public void Reset()
	{
		if (myOpponentManager)
		{
			myOpponentManager.Reset();
		}

		myTimeSinceLastTrick = 0;
		myPlayerScore = 0; 
		myComboScore = 0;
		myMultiplier = 1;

		myGameTimeElapsed = 0;

		myIsActive = false;
	}

	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_ADD_TRICK);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The timer is frozen while fever is active and restarted when fever has just ended.
		if (myIsActive && !myFever.GetIsActive())
		{
			if (myFever.GetTimeToEndFever())
			{
				myTimeSinceLastTrick = 0;
				myFever.SetTimeToEndFever(false);
			}
			myTimeSinceLastTrick += Time.deltaTime;

			// Window example: with myMinTime 1 and myMaxTime 3, a combo counter of 5 gives 3 - 2 *
			// 0.5 = 2 seconds. From 10 chained tricks on, the window stays at myMinTime.
			float comboWindow = myMaxTime - (myMaxTime - myMinTime) * Mathf.Min(0.1f * myComboCounter, 1f);
			if (myTimeSinceLastTrick >= comboWindow)
				CompleteCombo();
		}
	}

	private void CreateTrickStringAndScore(List<TrickBase> someTricks)
	{
		int score = 0;
		int feverScore = 0;

		for(int i = 0; i < someTricks.Count; i++)
		{
			score += someTricks[i].GetScore();
			feverScore += someTricks[i].myFeverScore;
		}

		myFever.AddScore(feverScore);
		myComboScore += score;
		
		myTrickString = myComboScore.ToString();
		if(myMultiplier > 1)
		{
			myTrickString += " x " + myMultiplier.ToString();
		}
	}
	
	//Called when you have a combo
	public void CompleteCombo()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_ADD_COMBO_POINTS, string.Empty);
		myIsActive = false;
		myTrickString = string.Empty;
		
		// Example: tricks worth 100, 50 and 50 make a combo of 200 with multiplier 3, so 600 is
		// banked.
		myPlayerScore += myComboScore * myMultiplier;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SCORE, myPlayerScore);

		myComboScore= 0;
		myMultiplier = 1;
		myComboCounter = 0;
	}

	public void CompleteMatchRecording()
	{
		// Keeps at most ten matches by dropping the oldest before adding the new one.
		if (myMatchScoreList.Count >= 10)
		{
			myMatchScoreList.RemoveAt(0);
		}

		myMatchScoreList.Add(myCurrentMatchScores);

		CustomUtility.Log("MATCHSCORE COUNT: " + myCurrentMatchScores.Count);
		Save();

		// A new dictionary replaces the recorded one, which now belongs to myMatchScoreList.
		myCurrentMatchScores = new Dictionary<string, object>();
	}
	
	private void ReceiveMessage(EventMessage aMessage)
	{
		//Added a Trick
		if(aMessage.PMMessageType == PMMessageType.PM_GAME_ADD_TRICK)
		{
			if (myIsActive)
			{
				// Only tricks after the first raise the multiplier and the counter; the first
				// trick just opens the combo.
				myMultiplier = myMultiplier + myMultiplierIncr;
				myComboCounter ++;
			}
			else
			{
				myIsActive = true;
			}
			
			List<TrickBase> tricksAdded = (List<TrickBase>)aMessage.UserData;
			CreateTrickStringAndScore(tricksAdded);
			
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GAME_ADD_COMBO_POINTS, myTrickString);
			// The displayed score includes the unbanked combo at its current multiplier.
			int curScore = myPlayerScore + myComboScore * myMultiplier;
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SCORE, curScore);
			
			myTimeSinceLastTrick = 0;

			myCurrentMatchScores.Add(curScore.ToString(), myGameTimeElapsed);
		}
	}

	public int GetPlayerScore()
	{
		return myPlayerScore;
	}
}
