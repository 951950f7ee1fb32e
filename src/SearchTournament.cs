/*
 * Drives a knockout tournament screen. A find message fills in the local player's slot and asks
 * the matchmaking endpoint, through a TimeoutCoroutine, for opponents, whose pictures, ranks and
 * data fill the base slots. Update waits until a player is found and the minimum search time has
 * passed, then starts the countdown, whose callback StartMatch hands off to the betting FSM. Each
 * continue message advances the bracket from the stored match result, and opponent-versus-opponent
 * matches are decided by comparing PlayerAverage values. After a loss, Simulate plays out the
 * remaining rounds on a timer, and a reset clears every slot and flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SerializableData;
using UnityEngine;

public class SearchTournament : MonoBehaviour
{
	/// <summary>
	/// Set by StartMatch once the countdown ends, and cleared only by ResetTournament.
	/// </summary>
	[HideInInspector]
	public bool myHasStarted;

	/// <summary>
	/// While true, Update ticks the timeout coroutine and the search timer; set by FindOpponent and
	/// NextGame.
	/// </summary>
	private bool myIsActive;

	/// <summary>
	/// Set by WWWDone on a successful response or by NextGame after a win; Update consumes it to
	/// start the countdown.
	/// </summary>
	private bool myPlayerFound;

	/// <summary>
	/// Keeps FindOpponent from starting a second matchmaking request while one is pending.
	/// </summary>
	private bool myServerRequestInProgress;

	private float myTimer;

	public List<Transform> myScaleDown;

	/// <summary>
	/// Slot 0 is the local player and slot i+1 shows opponent i from myOpponents; the code reads
	/// indices up to 7, paired as (0,1), (2,3), (4,5), (6,7).
	/// </summary>
	public List<BaseTierSlot> myBaseSlots;

	/// <summary>
	/// Slots 0 to 3 hold the winners of the first round and slots 4 and 5 hold the finalists.
	/// </summary>
	public List<NormalTierSlot> myNormalSlots;

	/// <summary>
	/// Set once the player is out or has won; OnDisable resets only a finished tournament.
	/// </summary>
	public bool myTournamentDoneFlag;

	public Animation_Particles myParticles;

	public CountDown myCountdown;

	public Animation myAnimation;

	public GameObject myLoading;

	public GameObject myLeaveButton;

	public GameObject myBackButton;

	public UILabel myPrize;

	private WWW myRequest;

	private TimeoutCoroutine myTimeoutCoroutine;

	/// <summary>
	/// Parsed opponent records in server order; slots point into this list through myOpponentIndex.
	/// </summary>
	private List<Dictionary<string, object>> myOpponents = new List<Dictionary<string, object>>();

	/// <summary>
	/// TIER_3 is the first round and TIER_1 the final; the value names the round being played or
	/// about to be shown.
	/// </summary>
	public TournamentState myTournamentState = TournamentState.TIER_3;

	/// <summary>
	/// While true, Update calls Simulate to resolve the remaining rounds after the player has lost.
	/// </summary>
	private bool mySimulationActive;

	private float mySimulationTimer;

	/// <summary>
	/// Minimum seconds of searching before a found match is announced, so the search animation
	/// always shows for a while.
	/// </summary>
	private float myMinDuration = 3f;

	/// <summary>
	/// These defaults are replaced with localized text in OnEnable.
	/// </summary>
	private string myFindingPlayersStatus = "Finding Players...";

	private string myStartingMatchStatus = "Starting Match...";

	private string myInProgressStatus = "In Progress...";

	/// <summary>
	/// Replace puts a name in place of _PLAYER_ wherever the localized text contains that token.
	/// </summary>
	private string myWonStatus = " Won!";

	private void Awake()
	{
		myTimeoutCoroutine = new TimeoutCoroutine();

		// The timeout coroutine runs GetPlayerFromServer as the request it watches.
		myTimeoutCoroutine.OnCurrentFunction = GetPlayerFromServer;
		// On a timeout retry a request that already finished is processed instead of being lost.
		// The handler returns true only in that case, and the request is disposed either way.
		myTimeoutCoroutine.onTimeoutRetry += delegate
		{
			bool requestDone = false;
			myTimer = 0f;
			if (myRequest != null)
			{
				if (myRequest.isDone)
				{
					requestDone = true;
					WWWDone();
					myTimeoutCoroutine.StopTimeOutTimer();
				}
				myRequest.Dispose();
			}
			return requestDone;
		};
		// On final timeout a completed request is still processed; otherwise the failure is logged
		// and the player is sent back with a no-connection popup.
		myTimeoutCoroutine.onTimeoutFail += delegate
		{
			bool requestDone = false;
			if (myRequest != null)
			{
				if (myRequest.isDone)
				{
					requestDone = true;
					WWWDone();
				}
				myRequest.Dispose();
			}
			if (!requestDone)
			{
				MixPanelHelper.LogSearchingForPlayerFail(LevelType.LT_TOURNAMENT);
				Fail();
			}
		};
		myCountdown.myCallback += StartMatch;
		// The reset subscription lives from Awake to OnDestroy, so a reset works while the screen
		// is disabled; find and continue are handled only while it is enabled.
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_RESET_TOURNAMENT);
	}

	private void OnEnable()
	{
		myTimeoutCoroutine.Reinit();
		myPlayerFound = false;
		myFindingPlayersStatus = Language.Get("TOURNAMENT_FINDINGPLAYERS");
		myStartingMatchStatus = Language.Get("TOURNAMENT_STARTINGMATCH");
		myInProgressStatus = Language.Get("TOURNAMENT_MATCHINPROGRESS");
		myWonStatus = Language.Get("TOURNAMENT_WON");
		// The prize label is refreshed on each enable from the current MatchData price.
		myPrize.text = CustomUtility.SpaceLabel(MatchData.myPrice.ToString());
		myLeaveButton.SetActive(true);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FIND_TOURNAMENT);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_CONTINUE_TOURNAMENT);
	}

	private void OnDisable()
	{
		// An unfinished tournament keeps its bracket across disable, so a later continue message
		// can advance it.
		if (myTournamentDoneFlag)
		{
			ResetTournament();
		}
		myTimeoutCoroutine.StopTimeOutTimer();
		myLoading.SetActive(false);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_FIND_TOURNAMENT);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_CONTINUE_TOURNAMENT);
	}

	private void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_RESET_TOURNAMENT);
	}

	/// <summary>
	/// Stops the watchdog, leaves the tournament through the betting FSM and shows a no-connection
	/// popup aimed at the tournament.
	/// </summary>
	private void Fail()
	{
		myTimeoutCoroutine.Stop();
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent("LeaveTournament");
		PopUpStruct popUpStruct = new PopUpStruct();
		popUpStruct.myScreen = PopUpScreen.PUS_NO_CONNECTION;
		NoConnectionData noConnectionData = new NoConnectionData();
		noConnectionData.myTarget = NoConnectionTargetEnum.TOURNAMENT;
		noConnectionData.myInternetDown = true;
		popUpStruct.myMessage = PopupMessage.Create(noConnectionData);
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
	}

	private void StartMatch()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_LEAVE_TOURNAMENT);
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent("LoadGame");
		// The tier is copied into the match info so the game scene knows which round it plays.
		RootSingleton.instance.CurrentMatchInfo.myTournamentState = myTournamentState;
		myLeaveButton.SetActive(false);
		myLoading.SetActive(true);
		myHasStarted = true;
	}

	private void ResetTournament()
	{
		myTimeoutCoroutine.Stop();
		// Play, Rewind, Sample and Stop together snap the animation to its first frame without
		// leaving it running.
		myAnimation.Play();
		myAnimation.Rewind();
		myAnimation.Sample();
		myAnimation.Stop();
		MasterAudio.StopAllOfSound("SearchForPlayer");
		myCountdown.Cancel();
		RootSingleton.instance.CurrentMatchInfo.myIsInTournamentFinal = false;
		myTournamentState = TournamentState.TIER_3;
		myBackButton.SetActive(false);
		myLeaveButton.SetActive(true);
		myLoading.SetActive(false);
		myTournamentDoneFlag = false;
		mySimulationActive = false;
		mySimulationTimer = 0f;
		myPlayerFound = false;
		myIsActive = false;
		myTimer = 0f;
		myHasStarted = false;
		for (int i = 0; i < myBaseSlots.Count; i++)
		{
			BaseTierSlot baseTierSlot = myBaseSlots[i];
			baseTierSlot.myPicture.UnloadPicture();
			baseTierSlot.myPicture.Toggle(false);
			baseTierSlot.SetOutcome(false);
			baseTierSlot.myMatchStatus.text = string.Empty;
			baseTierSlot.myLevel.text = string.Empty;
		}
		for (int i = 0; i < myNormalSlots.Count; i++)
		{
			NormalTierSlot normalTierSlot = myNormalSlots[i];
			normalTierSlot.myPicture.UnloadPicture();
			normalTierSlot.myPicture.Toggle(false);
			normalTierSlot.SetOutcome(false);
			normalTierSlot.myMatchStatus.text = string.Empty;
			normalTierSlot.myLevel.text = string.Empty;
			normalTierSlot.myName.text = string.Empty;
		}
		myServerRequestInProgress = false;
	}

	/// <summary>
	/// Hides the pictures, marks the base slots as searching and starts a request unless one is
	/// already in flight.
	/// </summary>
	private void FindOpponent()
	{
		for (int i = 0; i < myBaseSlots.Count; i++)
		{
			myBaseSlots[i].myMatchStatus.text = myFindingPlayersStatus;
			myBaseSlots[i].myPicture.Toggle(false);
		}
		for (int i = 0; i < myNormalSlots.Count; i++)
		{
			myNormalSlots[i].myPicture.Toggle(false);
		}
		myIsActive = true;
		if (!myServerRequestInProgress)
		{
			// Old opponents are cleared only when a new request starts, so a repeated find message
			// keeps the pending data.
			myOpponents.Clear();
			myServerRequestInProgress = true;
			CustomUtility.Log("TimeoutTryAgain - New try 1");
			myTimeoutCoroutine.Start();
			MasterAudio.PlaySound("SearchForPlayer");
		}
	}

	/// <summary>
	/// Marks the slots of the current tier as starting. TIER_3 shows all base slots and their
	/// stored level strings, TIER_2 shows normal slots 0 to 3, and TIER_1 shows the finalists 4 and
	/// 5.
	/// </summary>
	private void SetMatchStartingStatus()
	{
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
		{
			for (int i = 0; i < myBaseSlots.Count; i++)
			{
				myBaseSlots[i].myMatchStatus.text = myStartingMatchStatus;
				myBaseSlots[i].myLevel.text = myBaseSlots[i].myLevelString;
				myBaseSlots[i].myPicture.Toggle(true);
			}
			break;
		}
		case TournamentState.TIER_2:
		{
			for (int i = 0; i < 4; i++)
			{
				myNormalSlots[i].myMatchStatus.text = myStartingMatchStatus;
				myNormalSlots[i].myPicture.Toggle(true);
			}
			break;
		}
		case TournamentState.TIER_1:
		{
			for (int i = 4; i < 6; i++)
			{
				myNormalSlots[i].myMatchStatus.text = myStartingMatchStatus;
				myNormalSlots[i].myPicture.Toggle(true);
			}
			break;
		}
		}
	}

	private void Update()
	{
		if (mySimulationActive)
		{
			Simulate();
		}
		if (myIsActive)
		{
			myTimeoutCoroutine.Update();
			myTimer += Time.deltaTime;
			// Both conditions are needed; for example, with a match found after 1.2 seconds the
			// countdown still waits until the timer passes 3 seconds.
			if (myTimer > myMinDuration && myPlayerFound)
			{
				myTimer = 0f;
				myIsActive = false;
				myPlayerFound = false;
				MasterAudio.StopAllOfSound("SearchForPlayer");
				MasterAudio.PlaySound("TournamentCountdown");
				MasterAudio.PlaySound("PlayerFound");
				myCountdown.StartCountdown();
				// Only the first round resets the bracket visuals and plays the particles; later
				// rounds just start the countdown.
				if (myTournamentState == TournamentState.TIER_3)
				{
					SetMatchStartingStatus();
					myParticles.PlayAllParticles();
					for (int i = 0; i < myScaleDown.Count; i++)
					{
						myScaleDown[i].localScale = Vector3.zero;
					}
				}
			}
		}
	}

	/// <summary>
	/// Resolves one round of opponent matches every 60 seconds. From TIER_2 both semifinals fill
	/// slots 4 and 5 and the state moves to TIER_1. From TIER_1 the final is decided, the state is
	/// set to TIER_2 and the simulation stops.
	/// </summary>
	private void Simulate()
	{
		// The timer restarts from zero on each round, so the frame that crosses 60 seconds adds no
		// time to the next wait.
		if (mySimulationTimer > 60f)
		{
			mySimulationTimer = 0f;
			switch (myTournamentState)
			{
			case TournamentState.TIER_2:
			{
				CalcTierMatch(myNormalSlots[0], myNormalSlots[1], myNormalSlots[4]);
				CalcTierMatch(myNormalSlots[2], myNormalSlots[3], myNormalSlots[5]);
				for (int i = 4; i < 6; i++)
				{
					myNormalSlots[i].myMatchStatus.text = myInProgressStatus;
					myNormalSlots[i].myPicture.Toggle(true);
				}
				myTournamentState = TournamentState.TIER_1;
				break;
			}
			case TournamentState.TIER_1:
				CalcOpponentFinal(myNormalSlots[4], myNormalSlots[5]);
				myTournamentState = TournamentState.TIER_2;
				mySimulationActive = false;
				break;
			}
		}
		else
		{
			mySimulationTimer += Time.deltaTime;
		}
	}

	private IEnumerator GetPlayerFromServer()
	{
		// The level field is always sent as 1; the average and event key come from the current
		// player and match data.
		int level = 1;
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		WWWForm form = new WWWForm();
		form.AddField("USERLEVEL", level);
		form.AddField("USERAVG", RootSingleton.instance.CurrentPlayer.myAverage.GetAverage());
		form.AddField("FBID", user.myUserID);
		form.AddField("CurrentEvent", MatchData.myCurrentLevelKey);
		// The request is kept in a field so the timeout handlers can inspect and dispose it.
		myRequest = new WWW(InitHandler.backendAdress + "TournamentMatchmaking.php?dummy=9", form);
		yield return myRequest;
		WWWDone();
		myRequest.Dispose();
	}

	/// <summary>
	/// Handles the matchmaking reply. A transport error clears the in-flight flag and fails. A body
	/// with the USERS_FOUND: marker is parsed as a JSON array, and each element is itself a JSON
	/// string decoded into an opponent record. Any other body fails.
	/// </summary>
	private void WWWDone()
	{
		if (!string.IsNullOrEmpty(myRequest.error))
		{
			CustomUtility.Log("ERROR, cant connect to matchmaking server");
			myServerRequestInProgress = false;
			Fail();
			return;
		}
		CustomUtility.Log(myRequest.text);
		if (myRequest.text.Contains("USERS_FOUND:"))
		{
			CustomUtility.Log("GetPlayerFromServer USERS_FOUND");
			// Index 1 is the text after the first marker and before any second one.
			string json = myRequest.text.Split(new string[] { "USERS_FOUND:" }, StringSplitOptions.None)[1];
			List<object> opponentJsons = (List<object>)PelvoViaNew.jsonDecode(json);
			myOpponents.Clear();
			// Opponent i is drawn in base slot i+1, so every opponent needs a base slot at that
			// index.
			for (int i = 0; i < opponentJsons.Count; i++)
			{
				Dictionary<string, object> opponent = (Dictionary<string, object>)PelvoViaNew.jsonDecode(opponentJsons[i] as string);
				bool isFacebook = Convert.ToInt32(opponent["PlayerIsFacebook"]) == 1;
				bool isGameCenter = false;
				if (opponent.ContainsKey("PlayerIsGameCenter"))
				{
					isGameCenter = Convert.ToInt32(opponent["PlayerIsGameCenter"]) == 1;
				}
				bool hasGCPicture = false;
				if (opponent.ContainsKey("HasGCProfilePicture"))
				{
					hasGCPicture = Convert.ToInt32(opponent["HasGCProfilePicture"]) == 1;
				}
				string playerID = opponent["PlayerID"] as string;
				// The picture source is chosen in order: Facebook, then Game Center when both
				// flags are set and Game Center is active, then a guest picture if a path is
				// given.
				if (isFacebook)
				{
					myBaseSlots[i + 1].myPicture.LoadPictureTask(playerID, "https://graph.facebook.com/" + playerID + "/picture?type=large");
				}
				else if (isGameCenter && hasGCPicture && RootSingleton.instance.myPlayCenterManager.myIsPlayCenter)
				{
					myBaseSlots[i + 1].myPicture.LoadGCPicture(playerID);
					myBaseSlots[i + 1].myPicture.SetID(playerID);
				}
				else
				{
					myBaseSlots[i + 1].myPicture.SetID(playerID);
					if (opponent.ContainsKey("GuestProfilePicturePath"))
					{
						myBaseSlots[i + 1].myPicture.LoadGuestPicture(opponent["GuestProfilePicturePath"] as string);
					}
				}
				myBaseSlots[i + 1].myOpponentIndex = i;
				// The rank shows 1 when the record has no PlayerRank.
				myBaseSlots[i + 1].myLevelString = "1";
				if (opponent.ContainsKey("PlayerRank"))
				{
					myBaseSlots[i + 1].myLevelString = Convert.ToInt32(opponent["PlayerRank"]).ToString();
				}
				opponent["PlayerName"] = CustomUtility.DecodeHtmlChars((string)opponent["PlayerName"]);
				myOpponents.Add(opponent);
			}
			myTimeoutCoroutine.StopTimeOutTimer();
			// The first opponent faces the player in the first round.
			RootSingleton.instance.CurrentMatchInfo.myOpponentData = myOpponents[0];
			myPlayerFound = true;
			FacebookOrganizer.GetInstance().LoadUserData(myOpponents);
		}
		else
		{
			CustomUtility.Log("GetPlayerFromServer USERS FAILED");
			Fail();
		}
		CustomUtility.Log("GetPlayerFromServer myServerRequestInProgress ");
		// Reached on both a parsed success and a missing marker; the transport error path cleared
		// the flag before returning.
		myServerRequestInProgress = false;
	}

	/// <summary>
	/// Shows the local player's picture and rank in the slot for the current tier: base slot 0 for
	/// TIER_3, normal slot 0 for TIER_2 and normal slot 4 for TIER_1.
	/// </summary>
	private void SetPlayerInfo()
	{
		PlayCenterManager playCenterManager = RootSingleton.instance.myPlayCenterManager;
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		string firstName = CustomUtility.SplitName(user.UserName);
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
			if (user.myIsFacebookID)
			{
				myBaseSlots[0].myPicture.LoadPictureTask(user.myUserID, "https://graph.facebook.com/" + user.myUserID + "/picture?type=large");
			}
			else if (user.myIsGameCenter && playCenterManager.HasPicture())
			{
				myBaseSlots[0].myPicture.LoadGCPicture(playCenterManager.myGameCenterID);
			}
			else
			{
				myBaseSlots[0].myPicture.SetID(user.myUserID);
				myBaseSlots[0].myPicture.UnloadPicture();
				myBaseSlots[0].myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			myBaseSlots[0].myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			myBaseSlots[0].myLevelString = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			break;
		case TournamentState.TIER_2:
			myNormalSlots[0].myName.text = firstName;
			if (user.myIsFacebookID)
			{
				myNormalSlots[0].myPicture.LoadPictureTask(user.myUserID, "https://graph.facebook.com/" + user.myUserID + "/picture?type=large");
			}
			else if (user.myIsGameCenter && playCenterManager.HasPicture())
			{
				myNormalSlots[0].myPicture.LoadGCPicture(playCenterManager.myGameCenterID);
			}
			else
			{
				myNormalSlots[0].myPicture.SetID(user.myUserID);
				myNormalSlots[0].myPicture.SetDefaultProfilePicture();
				myNormalSlots[0].myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			myNormalSlots[0].myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			break;
		case TournamentState.TIER_1:
			myNormalSlots[4].myName.text = firstName;
			if (user.myIsFacebookID)
			{
				myNormalSlots[4].myPicture.LoadPictureTask(user.myUserID, "https://graph.facebook.com/" + user.myUserID + "/picture?type=large");
			}
			else if (user.myIsGameCenter && playCenterManager.HasPicture())
			{
				myNormalSlots[4].myPicture.LoadGCPicture(playCenterManager.myGameCenterID);
			}
			else
			{
				myNormalSlots[4].myPicture.SetID(user.myUserID);
				myNormalSlots[4].myPicture.SetDefaultProfilePicture();
				myNormalSlots[4].myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			myNormalSlots[4].myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			break;
		}
	}

	/// <summary>
	/// Updates the cached stats of a tournament winner and pushes the list again. For example, 2
	/// wins, 500 coins and a price of 100 become 3 wins and 600 coins, the total rises by 100 and
	/// the latest winnings become 100.
	/// </summary>
	private void AddTournamentPlayedInOpponentData(int anIndex)
	{
		int tournamentsWon = Convert.ToInt32(myOpponents[anIndex]["NrOfTournamentsWon"]);
		int coins = Convert.ToInt32(myOpponents[anIndex]["PlayerCoins"]);
		int latestWinnings = Convert.ToInt32(myOpponents[anIndex]["LatestWinnings"]);
		int totalWinnings = Convert.ToInt32(myOpponents[anIndex]["TotalWinnings"]);
		tournamentsWon++;
		coins += MatchData.myPrice;
		totalWinnings += MatchData.myPrice;
		latestWinnings = MatchData.myPrice;
		myOpponents[anIndex]["LatestWinnings"] = latestWinnings;
		myOpponents[anIndex]["TotalWinnings"] = totalWinnings;
		myOpponents[anIndex]["PlayerCoins"] = coins;
		myOpponents[anIndex]["NrOfTournamentsWon"] = tournamentsWon;
		FacebookOrganizer.GetInstance().LoadUserData(myOpponents);
	}

	/// <summary>
	/// Advances the bracket from the stored match result. On a win it settles the other matches of
	/// the round, moves the player up and lets Update start the next countdown. On a loss it marks
	/// the tournament done, advances the winning opponent and hands the remaining rounds to
	/// Simulate. Winning the final shows the back button.
	/// </summary>
	private void NextGame()
	{
		bool playerWon = RootSingleton.instance.CurrentMatchInfo.myPlayerWonFlag;
		myIsActive = true;
		myTimer = 0f;
		if (playerWon)
		{
			switch (myTournamentState)
			{
			case TournamentState.TIER_3:
				// CalcOpponentMatches switches on the current tier, so it must run before the
				// state changes.
				CalcOpponentMatches();
				myTournamentState = TournamentState.TIER_2;
				myBaseSlots[0].SetOutcome(playerWon);
				UpdatePlayerMatch(playerWon, myBaseSlots[1], myNormalSlots[0]);
				// No new server request is made; the next countdown starts once the timer passes
				// myMinDuration.
				myPlayerFound = true;
				SetMatchStartingStatus();
				break;
			case TournamentState.TIER_2:
				CalcOpponentMatches();
				myTournamentState = TournamentState.TIER_1;
				myNormalSlots[0].SetOutcome(playerWon);
				UpdatePlayerMatch(playerWon, myNormalSlots[1], myNormalSlots[4]);
				myPlayerFound = true;
				RootSingleton.instance.CurrentMatchInfo.myIsInTournamentFinal = true;
				SetMatchStartingStatus();
				break;
			case TournamentState.TIER_1:
				SetPlayerAsWinner(myNormalSlots[4]);
				myTournamentDoneFlag = true;
				myBackButton.SetActive(true);
				myLeaveButton.SetActive(false);
				break;
			}
			return;
		}
		myTournamentDoneFlag = true;
		// This runs before the state changes, so it marks the slots of the round that was just
		// lost.
		SetMatchStartingStatus();
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
		{
			UpdatePlayerMatch(playerWon, myBaseSlots[1], myNormalSlots[0]);
			CalcTierMatch(myBaseSlots[2], myBaseSlots[3], myNormalSlots[1]);
			CalcTierMatch(myBaseSlots[4], myBaseSlots[5], myNormalSlots[2]);
			CalcTierMatch(myBaseSlots[6], myBaseSlots[7], myNormalSlots[3]);
			for (int i = 0; i < 4; i++)
			{
				myNormalSlots[i].myMatchStatus.text = myInProgressStatus;
				myNormalSlots[i].myPicture.Toggle(true);
			}
			myTournamentState = TournamentState.TIER_2;
			mySimulationActive = true;
			break;
		}
		case TournamentState.TIER_2:
		{
			UpdatePlayerMatch(playerWon, myNormalSlots[1], myNormalSlots[4]);
			CalcTierMatch(myNormalSlots[2], myNormalSlots[3], myNormalSlots[5]);
			for (int i = 4; i < 6; i++)
			{
				myNormalSlots[i].myMatchStatus.text = myInProgressStatus;
				myNormalSlots[i].myPicture.Toggle(true);
			}
			myTournamentState = TournamentState.TIER_1;
			mySimulationActive = true;
			break;
		}
		case TournamentState.TIER_1:
		{
			// Losing the final gives the win to the opponent in slot 5 and updates that opponent's
			// stats.
			SetAsWinner(myNormalSlots[5]);
			AddTournamentPlayedInOpponentData(myNormalSlots[5].myOpponentIndex);
			break;
		}
		}
	}

	/// <summary>
	/// Marks an opponent slot as winner and, when a target slot is given, copies that opponent's
	/// picture, index, first name and level into it. Facebook winners are named by first name and
	/// guests by full name; the Game Center branch leaves the status text unchanged.
	/// </summary>
	private void SetAsWinner(TierSlot aWinner, NormalTierSlot aTargetSlot = null)
	{
		bool isGameCenter = false;
		if (myOpponents[aWinner.myOpponentIndex].ContainsKey("PlayerIsGameCenter"))
		{
			isGameCenter = Convert.ToInt32(myOpponents[aWinner.myOpponentIndex]["PlayerIsGameCenter"]) == 1;
		}
		bool hasGCPicture = false;
		if (myOpponents[aWinner.myOpponentIndex].ContainsKey("HasGCProfilePicture"))
		{
			hasGCPicture = Convert.ToInt32(myOpponents[aWinner.myOpponentIndex]["HasGCProfilePicture"]) == 1;
		}
		bool isFacebook = Convert.ToInt32(myOpponents[aWinner.myOpponentIndex]["PlayerIsFacebook"]) == 1;
		string playerName = myOpponents[aWinner.myOpponentIndex]["PlayerName"] as string;
		string firstName = CustomUtility.SplitName(playerName);
		if (isFacebook)
		{
			if (aTargetSlot != null)
			{
				string playerID = myOpponents[aWinner.myOpponentIndex]["PlayerID"] as string;
				aTargetSlot.myPicture.LoadPictureTask(playerID, "https://graph.facebook.com/" + playerID + "/picture?type=large");
			}
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", firstName);
		}
		else if (isGameCenter && hasGCPicture && RootSingleton.instance.myPlayCenterManager.myIsPlayCenter)
		{
			if (aTargetSlot != null)
			{
				string playerID = myOpponents[aWinner.myOpponentIndex]["PlayerID"] as string;
				aTargetSlot.myPicture.LoadGCPicture(playerID);
				aTargetSlot.myPicture.SetID(playerID);
			}
		}
		else
		{
			if (aTargetSlot != null)
			{
				aTargetSlot.myPicture.SetID(myOpponents[aWinner.myOpponentIndex]["PlayerID"] as string);
				aTargetSlot.myPicture.SetDefaultProfilePicture();
				if (myOpponents[aWinner.myOpponentIndex].ContainsKey("GuestProfilePicturePath"))
				{
					aTargetSlot.myPicture.LoadGuestPicture(myOpponents[aWinner.myOpponentIndex]["GuestProfilePicturePath"] as string);
				}
			}
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", playerName);
		}
		// Copying the index lets later rounds find the winner's record from the target slot.
		if (aTargetSlot != null)
		{
			aTargetSlot.myOpponentIndex = aWinner.myOpponentIndex;
			aTargetSlot.myName.text = firstName;
			aTargetSlot.myLevel.text = aWinner.myLevel.text;
		}
		aWinner.SetOutcome(true);
	}

	/// <summary>
	/// Facebook users are shown by first name, everyone else by the full user name.
	/// </summary>
	private void SetPlayerAsWinner(NormalTierSlot aWinner)
	{
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		if (user.myIsFacebookID)
		{
			string firstName = CustomUtility.SplitName(user.UserName);
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", firstName);
		}
		else
		{
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", user.UserName);
		}
		aWinner.SetOutcome(true);
	}

	private void CalcOpponentFinal(NormalTierSlot aFirst, NormalTierSlot aSecond)
	{
		TierSlot winner = CalcOpponentWinner(aFirst, aSecond);
		AddTournamentPlayedInOpponentData(winner.myOpponentIndex);
		SetAsWinner(winner);
	}

	/// <summary>
	/// Fills the next-round slot after the player's match. A win shows the player there with the
	/// Facebook or guest picture and their rank. A loss advances the opponent through SetAsWinner.
	/// </summary>
	private void UpdatePlayerMatch(bool aPlayerWonFlag, TierSlot anOpponent, NormalTierSlot aTargetSlot)
	{
		if (aPlayerWonFlag)
		{
			User user = RootSingleton.instance.CurrentPlayer.myUser;
			string firstName = CustomUtility.SplitName(user.UserName);
			aTargetSlot.myName.text = firstName;
			if (user.myIsFacebookID)
			{
				aTargetSlot.myPicture.LoadPictureTask(user.myUserID, "https://graph.facebook.com/" + user.myUserID + "/picture?type=large");
				anOpponent.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", firstName);
			}
			else
			{
				anOpponent.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", firstName);
				aTargetSlot.myPicture.SetID(user.myUserID);
				aTargetSlot.myPicture.SetDefaultProfilePicture();
				aTargetSlot.myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			aTargetSlot.myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
		}
		else
		{
			SetAsWinner(anOpponent, aTargetSlot);
		}
	}

	/// <summary>
	/// The pair whose winner will meet the player next passes true, so the match info holds that
	/// winner's data.
	/// </summary>
	private void CalcOpponentMatches()
	{
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
		{
			CalcTierMatch(myBaseSlots[2], myBaseSlots[3], myNormalSlots[1], true);
			CalcTierMatch(myBaseSlots[4], myBaseSlots[5], myNormalSlots[2]);
			CalcTierMatch(myBaseSlots[6], myBaseSlots[7], myNormalSlots[3]);
			break;
		}
		case TournamentState.TIER_2:
			CalcTierMatch(myNormalSlots[2], myNormalSlots[3], myNormalSlots[5], true);
			break;
		}
	}

	/// <summary>
	/// Picks the opponent with the higher PlayerAverage, and a missing value counts as 0. A tie
	/// goes to the second slot, so 40 against 40 returns aSecond, while 55 against 40 returns
	/// aFirst.
	/// </summary>
	private TierSlot CalcOpponentWinner(TierSlot aFirst, TierSlot aSecond)
	{
		Debug.Log("HÄR BLIR DET NÅGOt FEL MED POÄNGEN");
		int firstAverage = 0;
		int secondAverage = 0;
		if (myOpponents[aFirst.myOpponentIndex].ContainsKey("PlayerAverage"))
		{
			firstAverage = Convert.ToInt32(myOpponents[aFirst.myOpponentIndex]["PlayerAverage"]);
			CustomUtility.Log(" PLAYER 1 SCORE:    " + firstAverage);
		}
		if (myOpponents[aSecond.myOpponentIndex].ContainsKey("PlayerAverage"))
		{
			secondAverage = Convert.ToInt32(myOpponents[aSecond.myOpponentIndex]["PlayerAverage"]);
			CustomUtility.Log(" PLAYER 2 SCORE:    " + secondAverage);
		}
		return (firstAverage <= secondAverage) ? aSecond : aFirst;
	}

	/// <summary>
	/// Decides a match between two opponents and advances the winner into aTarget; the flag also
	/// records the winner as the player's next opponent.
	/// </summary>
	private void CalcTierMatch(TierSlot aFirst, TierSlot aSecond, NormalTierSlot aTarget, bool aIsFacingPlayerFlag = false)
	{
		TierSlot winner = CalcOpponentWinner(aFirst, aSecond);
		SetAsWinner(winner, aTarget);
		if (aIsFacingPlayerFlag)
		{
			RootSingleton.instance.CurrentMatchInfo.myOpponentData = myOpponents[aTarget.myOpponentIndex];
		}
	}

	/// <summary>
	/// A find message shows the player first, then starts the search; continue and reset go
	/// straight to NextGame and ResetTournament.
	/// </summary>
	private void ReceiveMessage(EventMessage aMessage)
	{
		if (aMessage.PMMessageType == PMMessageType.PM_FIND_TOURNAMENT)
		{
			SetPlayerInfo();
			FindOpponent();
		}
		else if (aMessage.PMMessageType == PMMessageType.PM_CONTINUE_TOURNAMENT)
		{
			NextGame();
		}
		else if (aMessage.PMMessageType == PMMessageType.PM_RESET_TOURNAMENT)
		{
			ResetTournament();
		}
	}
}

/// <summary>
/// Shared UI for one bracket position; myOpponentIndex points into the opponent list of the owning
/// screen.
/// </summary>
[Serializable]
public abstract class TierSlot
{
	[HideInInspector]
	public int myOpponentIndex;

	public IngamePicture myPicture;

	public UILabel myLevel;

	public UILabel myMatchStatus;

	public GameObject myMedal;

	/// <summary>
	/// The medal is the only visual mark of a win, and false hides it again on reset.
	/// </summary>
	public void SetOutcome(bool aHasWonFlag)
	{
		myMedal.SetActive(aHasWonFlag);
	}
}

[Serializable]
public class BaseTierSlot : TierSlot
{
	/// <summary>
	/// Rank text kept apart from the label, which stays empty until SetMatchStartingStatus copies
	/// this value in.
	/// </summary>
	public string myLevelString;
}

[Serializable]
public class NormalTierSlot : TierSlot
{
	public UILabel myName;
}
