using System;
using System.Collections;
using System.Collections.Generic;
using SerializableData;
using UnityEngine;

public class SearchTournament : MonoBehaviour
{
	[HideInInspector]
	public bool myHasStarted;

	private bool myIsActive;

	private bool myPlayerFound;

	private bool myServerRequestInProgress;

	private float myTimer;

	public List<Transform> myScaleDown;

	public List<BaseTierSlot> myBaseSlots;

	public List<NormalTierSlot> myNormalSlots;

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

	private List<Dictionary<string, object>> myOpponents = new List<Dictionary<string, object>>();

	public TournamentState myTournamentState = TournamentState.TIER_3;

	private bool mySimulationActive;

	private float mySimulationTimer;

	private float myMinDuration = 3f;

	private string myFindingPlayersStatus = "Finding Players...";

	private string myStartingMatchStatus = "Starting Match...";

	private string myInProgressStatus = "In Progress...";

	private string myWonStatus = " Won!";

	private void Awake()
	{
		myTimeoutCoroutine = new TimeoutCoroutine();

		myTimeoutCoroutine.OnCurrentFunction = GetPlayerFromServer;
		myTimeoutCoroutine.onTimeoutRetry += delegate
		{
			bool result = false;
			myTimer = 0f;
			if (myRequest != null)
			{
				if (myRequest.isDone)
				{
					result = true;
					WWWDone();
					myTimeoutCoroutine.StopTimeOutTimer();
				}
				myRequest.Dispose();
			}
			return result;
		};
		myTimeoutCoroutine.onTimeoutFail += delegate
		{
			bool flag = false;
			if (myRequest != null)
			{
				if (myRequest.isDone)
				{
					flag = true;
					WWWDone();
				}
				myRequest.Dispose();
			}
			if (!flag)
			{
				MixPanelHelper.LogSearchingForPlayerFail(LevelType.LT_TOURNAMENT);
				Fail();
			}
		};
		myCountdown.myCallback = (Action)Delegate.Combine(myCountdown.myCallback, new Action(StartMatch));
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
		myPrize.text = CustomUtility.SpaceLabel(MatchData.myPrice.ToString());
		myLeaveButton.SetActive(true);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FIND_TOURNAMENT);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_CONTINUE_TOURNAMENT);
	}

	private void OnDisable()
	{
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

	private void Fail()
	{
		myTimeoutCoroutine.Stop();
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent("LeaveTournament");
		PopUpStruct popUpStruct = new PopUpStruct();
		popUpStruct.myScreen = PopUpScreen.PUS_NO_CONNECTION;
		NoConnectionData noConnectionData = new NoConnectionData();
		noConnectionData.myTarget = NoConnectionTargetEnum.TOURNAMENT;
		noConnectionData.myInternetDown = true;
		NoConnectionData aData = noConnectionData;
		PopupMessage myMessage = PopupMessage.Create(aData);
		popUpStruct.myMessage = myMessage;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
	}

	private void StartMatch()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_LEAVE_TOURNAMENT);
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent("LoadGame");
		RootSingleton.instance.CurrentMatchInfo.myTournamentState = myTournamentState;
		myLeaveButton.SetActive(false);
		myLoading.SetActive(true);
		myHasStarted = true;
	}

	private void ResetTournament()
	{
		myTimeoutCoroutine.Stop();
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
		for (int j = 0; j < myNormalSlots.Count; j++)
		{
			NormalTierSlot normalTierSlot = myNormalSlots[j];
			normalTierSlot.myPicture.UnloadPicture();
			normalTierSlot.myPicture.Toggle(false);
			normalTierSlot.SetOutcome(false);
			normalTierSlot.myMatchStatus.text = string.Empty;
			normalTierSlot.myLevel.text = string.Empty;
			normalTierSlot.myName.text = string.Empty;
		}
		myServerRequestInProgress = false;
	}

	private void FindOpponent()
	{
		for (int i = 0; i < myBaseSlots.Count; i++)
		{
			myBaseSlots[i].myMatchStatus.text = myFindingPlayersStatus;
			myBaseSlots[i].myPicture.Toggle(false);
		}
		for (int j = 0; j < myNormalSlots.Count; j++)
		{
			myNormalSlots[j].myPicture.Toggle(false);
		}
		myIsActive = true;
		if (!myServerRequestInProgress)
		{
			myOpponents.Clear();
			myServerRequestInProgress = true;
			CustomUtility.Log("TimeoutTryAgain - New try 1");
			myTimeoutCoroutine.Start();
			MasterAudio.PlaySound("SearchForPlayer");
		}
	}

	private void SetMatchStartingStatus()
	{
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
		{
			for (int j = 0; j < myBaseSlots.Count; j++)
			{
				myBaseSlots[j].myMatchStatus.text = myStartingMatchStatus;
				myBaseSlots[j].myLevel.text = myBaseSlots[j].myLevelString;
				myBaseSlots[j].myPicture.Toggle(true);
			}
			break;
		}
		case TournamentState.TIER_2:
		{
			for (int k = 0; k < 4; k++)
			{
				myNormalSlots[k].myMatchStatus.text = myStartingMatchStatus;
				myNormalSlots[k].myPicture.Toggle(true);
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
			if (myTimer > myMinDuration && myPlayerFound)
			{
				myTimer = 0f;
				myIsActive = false;
				myPlayerFound = false;
				MasterAudio.StopAllOfSound("SearchForPlayer");
				MasterAudio.PlaySound("TournamentCountdown");
				MasterAudio.PlaySound("PlayerFound");
				myCountdown.StartCountdown();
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

	private void Simulate()
	{
		if (mySimulationTimer > 60f)
		{
			mySimulationTimer = 0f;
			switch (myTournamentState)
			{
			case TournamentState.TIER_2:
			{
				CalcTierMatch(myNormalSlots[0], myNormalSlots[1], myNormalSlots[4]);
				CalcTierMatch(myNormalSlots[2], myNormalSlots[3], myNormalSlots[5]);
				for (int j = 4; j < 6; j++)
				{
					myNormalSlots[j].myMatchStatus.text = myInProgressStatus;
					myNormalSlots[j].myPicture.Toggle(true);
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
		int level = 1;
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		WWWForm form = new WWWForm();
		form.AddField("USERLEVEL", level);
		form.AddField("USERAVG", RootSingleton.instance.CurrentPlayer.myAverage.GetAverage());
		form.AddField("FBID", user.myUserID);
		form.AddField("CurrentEvent", MatchData.myCurrentLevelKey);
		myRequest = new WWW(InitHandler.backendAdress + "TournamentMatchmaking.php?dummy=9", form);
		yield return myRequest;
		WWWDone();
		myRequest.Dispose();
	}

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
			string json = myRequest.text.Split(new string[1] { "USERS_FOUND:" }, StringSplitOptions.None)[1];
			List<object> list = (List<object>)PelvoViaNew.jsonDecode(json);
			myOpponents.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>)PelvoViaNew.jsonDecode(list[i] as string);
				bool flag = Convert.ToInt32(dictionary["PlayerIsFacebook"]) == 1;
				bool flag2 = false;
				if (dictionary.ContainsKey("PlayerIsGameCenter"))
				{
					flag2 = Convert.ToInt32(dictionary["PlayerIsGameCenter"]) == 1;
				}
				bool flag3 = false;
				if (dictionary.ContainsKey("HasGCProfilePicture"))
				{
					flag3 = Convert.ToInt32(dictionary["HasGCProfilePicture"]) == 1;
				}
				string text = dictionary["PlayerID"] as string;
				if (flag)
				{
					myBaseSlots[i + 1].myPicture.LoadPictureTask(text, "https://graph.facebook.com/" + text + "/picture?type=large");
				}
				else if (flag2 && flag3 && RootSingleton.instance.myPlayCenterManager.myIsPlayCenter)
				{
					myBaseSlots[i + 1].myPicture.LoadGCPicture(text);
					myBaseSlots[i + 1].myPicture.SetID(text);
				}
				else
				{
					myBaseSlots[i + 1].myPicture.SetID(text);
					if (dictionary.ContainsKey("GuestProfilePicturePath"))
					{
						myBaseSlots[i + 1].myPicture.LoadGuestPicture(dictionary["GuestProfilePicturePath"] as string);
					}
				}
				myBaseSlots[i + 1].myOpponentIndex = i;
				myBaseSlots[i + 1].myLevelString = "1";
				if (dictionary.ContainsKey("PlayerRank"))
				{
					myBaseSlots[i + 1].myLevelString = Convert.ToInt32(dictionary["PlayerRank"]).ToString();
				}
				dictionary["PlayerName"] = CustomUtility.DecodeHtmlChars((string)dictionary["PlayerName"]);
				myOpponents.Add(dictionary);
			}
			myTimeoutCoroutine.StopTimeOutTimer();
			MatchInfo currentMatchInfo = RootSingleton.instance.CurrentMatchInfo;
			currentMatchInfo.myOpponentData = myOpponents[0];
			myPlayerFound = true;
			FacebookOrganizer.GetInstance().LoadUserData(myOpponents);
		}
		else
		{
			CustomUtility.Log("GetPlayerFromServer USERS FAILED");
			Fail();
		}
		CustomUtility.Log("GetPlayerFromServer myServerRequestInProgress ");
		myServerRequestInProgress = false;
	}

	private void SetPlayerInfo()
	{
		PlayCenterManager myPlayCenterManager = RootSingleton.instance.myPlayCenterManager;
		User myUser = RootSingleton.instance.CurrentPlayer.myUser;
		string aiString = CustomUtility.SplitName(myUser.UserName);
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
			if (myUser.myIsFacebookID)
			{
				myBaseSlots[0].myPicture.LoadPictureTask(myUser.myUserID, "https://graph.facebook.com/" + myUser.myUserID + "/picture?type=large");
			}
			else if (myUser.myIsGameCenter && myPlayCenterManager.HasPicture())
			{
				myBaseSlots[0].myPicture.LoadGCPicture(myPlayCenterManager.myGameCenterID);
			}
			else
			{
				myBaseSlots[0].myPicture.SetID(myUser.myUserID);
				myBaseSlots[0].myPicture.UnloadPicture();
				myBaseSlots[0].myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			myBaseSlots[0].myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			myBaseSlots[0].myLevelString = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			break;
		case TournamentState.TIER_2:
			myNormalSlots[0].myName.text = aiString;
			if (myUser.myIsFacebookID)
			{
				myNormalSlots[0].myPicture.LoadPictureTask(myUser.myUserID, "https://graph.facebook.com/" + myUser.myUserID + "/picture?type=large");
			}
			else if (myUser.myIsGameCenter && myPlayCenterManager.HasPicture())
			{
				myNormalSlots[0].myPicture.LoadGCPicture(myPlayCenterManager.myGameCenterID);
			}
			else
			{
				myNormalSlots[0].myPicture.SetID(myUser.myUserID);
				myNormalSlots[0].myPicture.SetDefaultProfilePicture();
				myNormalSlots[0].myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			myNormalSlots[0].myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			break;
		case TournamentState.TIER_1:
			myNormalSlots[4].myName.text = aiString;
			if (myUser.myIsFacebookID)
			{
				myNormalSlots[4].myPicture.LoadPictureTask(myUser.myUserID, "https://graph.facebook.com/" + myUser.myUserID + "/picture?type=large");
			}
			else if (myUser.myIsGameCenter && myPlayCenterManager.HasPicture())
			{
				myNormalSlots[4].myPicture.LoadGCPicture(myPlayCenterManager.myGameCenterID);
			}
			else
			{
				myNormalSlots[4].myPicture.SetID(myUser.myUserID);
				myNormalSlots[4].myPicture.SetDefaultProfilePicture();
				myNormalSlots[4].myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath"));
			}
			myNormalSlots[4].myLevel.text = RootSingleton.instance.CurrentPlayer.GetRank().ToString();
			break;
		}
	}

	private void AddTournamentPlayedInOpponentData(int anIndex)
	{
		int num = Convert.ToInt32(myOpponents[anIndex]["NrOfTournamentsWon"]);
		int num2 = Convert.ToInt32(myOpponents[anIndex]["PlayerCoins"]);
		int num3 = Convert.ToInt32(myOpponents[anIndex]["LatestWinnings"]);
		int num4 = Convert.ToInt32(myOpponents[anIndex]["TotalWinnings"]);
		num++;
		num2 += MatchData.myPrice;
		num4 += MatchData.myPrice;
		num3 = MatchData.myPrice;
		myOpponents[anIndex]["LatestWinnings"] = num3;
		myOpponents[anIndex]["TotalWinnings"] = num4;
		myOpponents[anIndex]["PlayerCoins"] = num2;
		myOpponents[anIndex]["NrOfTournamentsWon"] = num;
		FacebookOrganizer.GetInstance().LoadUserData(myOpponents);
	}

	private void NextGame()
	{
		MatchInfo currentMatchInfo = RootSingleton.instance.CurrentMatchInfo;
		bool myPlayerWonFlag = currentMatchInfo.myPlayerWonFlag;
		myIsActive = true;
		myTimer = 0f;
		if (myPlayerWonFlag)
		{
			switch (myTournamentState)
			{
			case TournamentState.TIER_3:
				CalcOpponentMatches();
				myTournamentState = TournamentState.TIER_2;
				myBaseSlots[0].SetOutcome(myPlayerWonFlag);
				UpdatePlayerMatch(myPlayerWonFlag, myBaseSlots[1], myNormalSlots[0]);
				myPlayerFound = true;
				SetMatchStartingStatus();
				break;
			case TournamentState.TIER_2:
				CalcOpponentMatches();
				myTournamentState = TournamentState.TIER_1;
				myNormalSlots[0].SetOutcome(myPlayerWonFlag);
				UpdatePlayerMatch(myPlayerWonFlag, myNormalSlots[1], myNormalSlots[4]);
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
		SetMatchStartingStatus();
		switch (myTournamentState)
		{
		case TournamentState.TIER_3:
		{
			UpdatePlayerMatch(myPlayerWonFlag, myBaseSlots[1], myNormalSlots[0]);
			CalcTierMatch(myBaseSlots[2], myBaseSlots[3], myNormalSlots[1]);
			CalcTierMatch(myBaseSlots[4], myBaseSlots[5], myNormalSlots[2]);
			CalcTierMatch(myBaseSlots[6], myBaseSlots[7], myNormalSlots[3]);
			for (int l = 0; l < 4; l++)
			{
				myNormalSlots[l].myMatchStatus.text = myInProgressStatus;
				myNormalSlots[l].myPicture.Toggle(true);
			}
			myTournamentState = TournamentState.TIER_2;
			mySimulationActive = true;
			break;
		}
		case TournamentState.TIER_2:
		{
			UpdatePlayerMatch(myPlayerWonFlag, myNormalSlots[1], myNormalSlots[4]);
			CalcTierMatch(myNormalSlots[2], myNormalSlots[3], myNormalSlots[5]);
			for (int k = 4; k < 6; k++)
			{
				myNormalSlots[k].myMatchStatus.text = myInProgressStatus;
				myNormalSlots[k].myPicture.Toggle(true);
			}
			myTournamentState = TournamentState.TIER_1;
			mySimulationActive = true;
			break;
		}
		case TournamentState.TIER_1:
		{
			SetAsWinner(myNormalSlots[5]);
			AddTournamentPlayedInOpponentData(myNormalSlots[5].myOpponentIndex);
			break;
		}
		}
	}

	private void SetAsWinner(TierSlot aWinner, NormalTierSlot aTargetSlot = null)
	{
		bool flag = false;
		if (myOpponents[aWinner.myOpponentIndex].ContainsKey("PlayerIsGameCenter"))
		{
			flag = Convert.ToInt32(myOpponents[aWinner.myOpponentIndex]["PlayerIsGameCenter"]) == 1;
		}
		bool flag2 = false;
		if (myOpponents[aWinner.myOpponentIndex].ContainsKey("HasGCProfilePicture"))
		{
			flag2 = Convert.ToInt32(myOpponents[aWinner.myOpponentIndex]["HasGCProfilePicture"]) == 1;
		}
		bool flag3 = Convert.ToInt32(myOpponents[aWinner.myOpponentIndex]["PlayerIsFacebook"]) == 1;
		string text = myOpponents[aWinner.myOpponentIndex]["PlayerName"] as string;
		string text2 = CustomUtility.SplitName(text);
		if (flag3)
		{
			if (aTargetSlot != null)
			{
				string text3 = myOpponents[aWinner.myOpponentIndex]["PlayerID"] as string;
				aTargetSlot.myPicture.LoadPictureTask(text3, "https://graph.facebook.com/" + text3 + "/picture?type=large");
			}
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", text2);
		}
		else if (flag && flag2 && RootSingleton.instance.myPlayCenterManager.myIsPlayCenter)
		{
			if (aTargetSlot != null)
			{
				string text4 = myOpponents[aWinner.myOpponentIndex]["PlayerID"] as string;
				aTargetSlot.myPicture.LoadGCPicture(text4);
				aTargetSlot.myPicture.SetID(text4);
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
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", text);
		}
		if (aTargetSlot != null)
		{
			aTargetSlot.myOpponentIndex = aWinner.myOpponentIndex;
			aTargetSlot.myName.text = text2;
			aTargetSlot.myLevel.text = aWinner.myLevel.text;
		}
		aWinner.SetOutcome(true);
	}

	private void SetPlayerAsWinner(NormalTierSlot aWinner)
	{
		User myUser = RootSingleton.instance.CurrentPlayer.myUser;
		if (myUser.myIsFacebookID)
		{
			string text = CustomUtility.SplitName(myUser.UserName);
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", text);
		}
		else
		{
			aWinner.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", myUser.UserName);
		}
		aWinner.SetOutcome(true);
	}

	private void CalcOpponentFinal(NormalTierSlot aFirst, NormalTierSlot aSecond)
	{
		TierSlot tierSlot = CalcOpponentWinner(aFirst, aSecond);
		AddTournamentPlayedInOpponentData(tierSlot.myOpponentIndex);
		SetAsWinner(tierSlot);
	}

	private void UpdatePlayerMatch(bool aPlayerWonFlag, TierSlot anOpponent, NormalTierSlot aTargetSlot)
	{
		if (aPlayerWonFlag)
		{
			User myUser = RootSingleton.instance.CurrentPlayer.myUser;
			string text = CustomUtility.SplitName(myUser.UserName);
			aTargetSlot.myName.text = text;
			if (myUser.myIsFacebookID)
			{
				aTargetSlot.myPicture.LoadPictureTask(myUser.myUserID, "https://graph.facebook.com/" + myUser.myUserID + "/picture?type=large");
				anOpponent.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", text);
			}
			else
			{
				anOpponent.myMatchStatus.text = myWonStatus.Replace("_PLAYER_", text);
				aTargetSlot.myPicture.SetID(myUser.myUserID);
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

	private TierSlot CalcOpponentWinner(TierSlot aFirst, TierSlot aSecond)
	{
		Debug.Log("HÄR BLIR DET NÅGOt FEL MED POÄNGEN");
		int num = 0;
		int num2 = 0;
		if (myOpponents[aFirst.myOpponentIndex].ContainsKey("PlayerAverage"))
		{
			num = Convert.ToInt32(myOpponents[aFirst.myOpponentIndex]["PlayerAverage"]);
			CustomUtility.Log(" PLAYER 1 SCORE:    " + num);
		}
		if (myOpponents[aSecond.myOpponentIndex].ContainsKey("PlayerAverage"))
		{
			num2 = Convert.ToInt32(myOpponents[aSecond.myOpponentIndex]["PlayerAverage"]);
			CustomUtility.Log(" PLAYER 2 SCORE:    " + num2);
		}
		return (num <= num2) ? aSecond : aFirst;
	}

	private void CalcTierMatch(TierSlot aFirst, TierSlot aSecond, NormalTierSlot aTarget, bool aIsFacingPlayerFlag = false)
	{
		TierSlot tierSlot = CalcOpponentWinner(aFirst, aSecond);
		SetAsWinner(tierSlot, aTarget);
		if (aIsFacingPlayerFlag)
		{
			RootSingleton.instance.CurrentMatchInfo.myOpponentData = myOpponents[aTarget.myOpponentIndex];
		}
	}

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

[Serializable]
public abstract class TierSlot
{
	[HideInInspector]
	public int myOpponentIndex;

	public IngamePicture myPicture;

	public UILabel myLevel;

	public UILabel myMatchStatus;

	public GameObject myMedal;

	public void SetOutcome(bool aHasWonFlag)
	{
		myMedal.SetActive(aHasWonFlag);
	}
}

[Serializable]
public class BaseTierSlot : TierSlot
{
	public string myLevelString;
}

[Serializable]
public class NormalTierSlot : TierSlot
{
	public UILabel myName;
}
