/*
 * Runs the screen where the player sets up a challenge against one opponent, either answering a
 * received challenge at its fixed bet or choosing a bet for a new one. On each enable after the
 * first, it fills names and pictures, builds the bet controls and starts a background task that
 * fetches the opponent's data from the backend. A challenge starts only after two things happen:
 * the player confirms a bet they can afford, and the opponent data has arrived. Whichever of these
 * comes last calls StartChallenge. The chosen bet is kept in MatchData.myChallengeFee, and too few
 * coins opens the buy-coins popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class ChallengeSetup : MonoBehaviour 
{
	/// <summary>
	/// Scene names; a court number is a scene's position plus one, or 0 when the current scene is
	/// not in the list.
	/// </summary>
	public List<string> myCourtList;
	/// <summary>
	/// CheckBetAmount writes to indexes 0 to 3, so the list needs at least four buttons.
	/// </summary>
	public List<BetButton> myBetButtons;

	public OnClickToParent myOnClickToParent;
	public OnClickToParent my1ButtonAccept;
	public OnClickToParent my2ButtonAccept;
	public OnClickToParent myBuyMoreButton;

	public CustomBetButton myCustomBetButton;
	public UILabel myTitleLabel;
	public UILabel myPlayerName;
	public UILabel myOpponentName;
	public UILabel myBuyOrAllinLabel;
	public UILabel myDontHaveEnoughLabel;
	public UILabel myAcceptChallengeLabel;
	public UILabel myPlaceBetLabel;
	public IngamePicture myPlayerPicture;
	public IngamePicture myOpponentPicture;
	public List<UILabel> myCoinLabels;
	public List<GameObject> mySetupAmount;
	public List<GameObject> myAcceptRoots;

	private UILabel myCurrentCoinLabel;
	private int myCourtNum;
	private int myCurrentMaxCoins;
	/// <summary>
	/// The coin amount the last buy-coins popup asked for; ReceiveMessage compares it with the
	/// balance after a purchase.
	/// </summary>
	private int myEntryAmount;
	private int myMinAmount = 25;

	/// <summary>
	/// myHasFriendData and myHasClicked are the two conditions for starting; myHasStartedChallenge
	/// keeps StartChallenge from running twice when both paths fire.
	/// </summary>
	private bool myHasFriendData;
	private Player myPlayer;
	private bool myHasClicked;
	/// <summary>
	/// Makes the first OnEnable skip screen setup; every later enable runs it.
	/// </summary>
	private bool myOnce = true;
	private bool myHasStartedChallenge;
	private Task myFriendTask;

	private void Awake()
	{
		myPlayer = RootSingleton.instance.CurrentPlayer;
		// The main button and the single accept button both confirm the current fee; the second
		// accept button bets all coins.
		myOnClickToParent.onClick += Clicked;
		my1ButtonAccept.onClick += Clicked;
		my2ButtonAccept.onClick += AllIn;
		myBuyMoreButton.onClick += BuyMore;
	}

	private void OnDestroy()
	{
		myOnClickToParent.onClick -= Clicked;	
		my1ButtonAccept.onClick -= Clicked;	
		my2ButtonAccept.onClick -= AllIn;	
		myBuyMoreButton.onClick -= BuyMore;	
	}

	private void OnEnable()
	{
		// The subscription comes before the myOnce check, so even the first enable listens;
		// OnDisable removes it.
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_IN_APP_SUCCESS_BUTTON_CLICKED);
		if(myOnce)
		{
			myOnce = false;
			return;	
		}
		Player player = RootSingleton.instance.CurrentPlayer;
		
		Debug.Log("Loading player picture for: " + player.myUser.myUserID + " from " + player.myUser.myURL);
		myPlayerPicture.LoadPictureTask(player.myUser.myUserID, player.myUser.myURL);

		string opponentID = MatchData.myOpponentChallengeData.myFBID;
		Debug.Log("Loading opponent picture for: " + opponentID + " from " + "https://graph.facebook.com/" + opponentID + "/picture?type=large");
		myOpponentPicture.LoadPictureTask(opponentID, "https://graph.facebook.com/" + opponentID + "/picture?type=large");
		// These flags are reset on every showing because the same component is reused between
		// challenges.
		myHasClicked = false;
		myHasFriendData = false;
		myHasStartedChallenge = false;

		// Only the first space-separated word is shown; a blank name leaves the label as it was.
		string[] nameParts = myPlayer.GetName().Split(new string[] {" "}, System.StringSplitOptions.RemoveEmptyEntries);
		if(nameParts.Length > 0)
		{
			myPlayerName.text = nameParts[0];	
		}

		myOpponentName.text = MatchData.myOpponentChallengeData.myName;
		myTitleLabel.text = Language.Get("CHALLENGESETUP_TITLE").Replace("_NAME_", MatchData.myOpponentChallengeData.myName);
		SetupCourtNum();
		SetupScreen();

		// Finished is raised with stopped = true when OnDisable stops the task, and
		// FriendTaskFinished ignores that case.
		myFriendTask = new Task(GetFriend(), true);
		myFriendTask.Finished += FriendTaskFinished;

		SeldeVik.BratazoScreenTracker.SetLastScreen(SeldeVik.BratazoScreenTracker.TrackScreen.ChallengeSetup);
	}

	/// <summary>
	/// For a received challenge, shows the fixed bet and picks one of two accept roots by balance;
	/// otherwise it fills the bet buttons for a new challenge.
	/// </summary>
	private void SetupScreen()
	{
		if(MatchData.myCurrentLevelType == LevelType.LT_RECIVED_CHALLENGE)
		{
			int currentCoins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
			string needsToEnter = CustomUtility.IntToSpacedString(MatchData.myOpponentChallengeData.myBetAmount);
			myDontHaveEnoughLabel.text = Language.Get("CHALLENGESETUP_DONT_HAVE_ENOUGH").Replace("_COINS_", needsToEnter);
			myDontHaveEnoughLabel.text = myDontHaveEnoughLabel.text.Replace("_NAME_", MatchData.myOpponentChallengeData.myName);

			// Example: the bet is 500 and the player has 300, so the label shows a shortfall of
			// 200.
			string coinString = CustomUtility.IntToSpacedString(MatchData.myOpponentChallengeData.myBetAmount - currentCoins);

			myBuyOrAllinLabel.text = Language.Get("CHALLENGESETUP_BUY_OR_ALLIN").Replace("_COINS_", coinString);
			myAcceptChallengeLabel.text = Language.Get("CHALLENGESETUP_ACCEPT_CHALLENGE").Replace("_COINS_", needsToEnter);
			myCurrentCoinLabel = myCoinLabels[0];
			mySetupAmount[0].gameObject.SetActive(true);
			mySetupAmount[1].gameObject.SetActive(false);

			// Root 1 is shown when the player is short of coins and root 0 when they can pay.
			// Either way the fee is set to the opponent's bet.
			if(currentCoins < MatchData.myOpponentChallengeData.myBetAmount)
			{
				myAcceptRoots[0].gameObject.SetActive(false);
				myAcceptRoots[1].gameObject.SetActive(true);
				SetAmount(MatchData.myOpponentChallengeData.myBetAmount);
			}
			else
			{
				myAcceptRoots[0].gameObject.SetActive(true);
				myAcceptRoots[1].gameObject.SetActive(false);
				SetAmount(MatchData.myOpponentChallengeData.myBetAmount);
			}
		}
		else
		{
			myPlaceBetLabel.text = Language.Get("CHALLENGESETUP_PLACE_BET").Replace("_NAME_", MatchData.myOpponentChallengeData.myName);
			myCurrentCoinLabel = myCoinLabels[1];

			mySetupAmount[0].gameObject.SetActive(false);
			mySetupAmount[1].gameObject.SetActive(true);

			CheckBetAmount();
			// Highlighting the first button is run 0.1 seconds later instead of in this call.
			Invoke("ActiveFirstButton", 0.1f);
		}
	}

	private void ActiveFirstButton()
	{
		myBetButtons[0].MakeActive();
	}

	private void OnDisable()
	{
		if(myFriendTask != null)
		{
			if(myFriendTask.Running) myFriendTask.Stop();
			myFriendTask = null;
		}		
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_IN_APP_SUCCESS_BUTTON_CLICKED);
	}
	
	/// <summary>
	/// Example: with the list [A, B, C] and current scene B, myCourtNum becomes 2.
	/// </summary>
	private void SetupCourtNum()
	{
		myCourtNum = 0;
		for(int i = 0; i < myCourtList.Count; ++i)
		{
			if(RootSingleton.instance.CurrentSceneToLoad == myCourtList[i])
			{
				myCourtNum = i + 1;
				break;
			}
		}
	}

	/// <summary>
	/// Reads the entry fees of the court's three levels, sorts them and puts them on buttons 0 to
	/// 2. Button 3 gets the player's whole balance. Example: court 2 reads levels 6, 5 and 4; a
	/// missing key gives 0.
	/// </summary>
	private void CheckBetAmount()
	{
		int levelNumber = myCourtNum * 3;

		List<int> bets = new List<int>(3);
		bets.Add(NordeRen.ServerPrefs.GetInt("COURT_"   + myCourtNum + "_" + levelNumber + "_entryfee", 0));
		--levelNumber;
		bets.Add(NordeRen.ServerPrefs.GetInt("COURT_"  + myCourtNum + "_" + levelNumber + "_entryfee", 0));
		--levelNumber;
		bets.Add(NordeRen.ServerPrefs.GetInt("COURT_"  + myCourtNum + "_" + levelNumber + "_entryfee", 0));
		bets.Sort();

		myBetButtons[0].SetAmount(bets[0]);
		myBetButtons[1].SetAmount(bets[1]);
		myBetButtons[2].SetAmount(bets[2]);
		myBetButtons[3].SetAmount(RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount());
	}

	/// <summary>
	/// If the task ends with data after the player has clicked, the challenge starts now. If it
	/// ends without data, the loading screen is closed. If data arrived but nothing was clicked
	/// yet, the next click starts the challenge.
	/// </summary>
	private void FriendTaskFinished(bool stopped)
	{
		if(!stopped)
		{
			if(myHasFriendData)
			{
				if(myHasClicked)
				{
					StartChallenge();
				}

			}
			else
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, false);	
			}
		}
	}

	//Called from the custom bet button, special case
	public void ResetButtons()
	{
		for(int i = 0; i < myBetButtons.Count; ++i)
		{
			myBetButtons[i].ReInit();
		}
	}

	/// <summary>
	/// Amounts under 25 are raised to 25, e.g. 10 becomes 25. The amount goes to both the label and
	/// the match fee.
	/// </summary>
	public void SetAmount(int anAmount)
	{
		if(anAmount < 25)
		{
			anAmount = 25;
		}
		myCurrentCoinLabel.text = CustomUtility.IntToSpacedString(anAmount);
		MatchData.myChallengeFee = anAmount;
	}

	/// <summary>
	/// Returns the label's formatted text, not a number; CustomBetButton uses it as the keyboard's
	/// starting text.
	/// </summary>
	public string CurrentAmount()
	{
		return myCurrentCoinLabel.text;		
	}

	/// <summary>
	/// Asks for the opponent's full bet and records it, so a later purchase is checked against it.
	/// </summary>
	public void BuyMore()
	{
		PopUpStruct data = new PopUpStruct();
		data.myScreen = PopUpScreen.PUS_NO_COINS;
		data.myMessage = SerializableData.PopupMessage.Create(MatchData.myOpponentChallengeData.myBetAmount);
		//Other player's entry fee
		myEntryAmount = MatchData.myOpponentChallengeData.myBetAmount;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, data);
	}

	/// <summary>
	/// Bets the entire balance. A balance under myMinAmount instead opens the buy-coins popup for
	/// that minimum.
	/// </summary>
	public void AllIn()
	{
		if(myHasClicked)
		{
			return;	
		}
		int currentCoins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
		if(currentCoins < myMinAmount)
		{
			PopUpStruct data = new PopUpStruct();
			data.myScreen = PopUpScreen.PUS_NO_COINS;
			data.myMessage = SerializableData.PopupMessage.Create(myMinAmount);
			myEntryAmount = myMinAmount;
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, data);
		}
		else
		{
			MatchData.myChallengeFee = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
			myHasClicked = true;
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, true);
			// With data the challenge starts after 0.4 seconds. With no data and no running task,
			// the loading screen closes and the click stays recorded. With the task still running,
			// FriendTaskFinished decides.
			if(myHasFriendData)
			{
				Invoke("StartChallenge", 0.4f);
			}	
			else if(myFriendTask == null || !myFriendTask.Running)
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, false);
			}
		}
	}

	public void Clicked()
	{
		if(myHasClicked)
		{
			return;	
		}
		int currentCoins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
		// A fee above the balance, or a zero or negative balance, opens the buy-coins popup.
		// Example: fee 200 with 150 coins shows the popup for 200.
		if(MatchData.myChallengeFee > currentCoins || currentCoins <= 0)
		{
			PopUpStruct data = new PopUpStruct();
			data.myScreen = PopUpScreen.PUS_NO_COINS;
			data.myMessage = SerializableData.PopupMessage.Create(MatchData.myChallengeFee);
			myEntryAmount = MatchData.myChallengeFee;
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, data);
		}
		else
		{
			myHasClicked = true;
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, true);
			if(myHasFriendData)
			{
				Invoke("StartChallenge", 0.4f);
			}		
			else if(myFriendTask == null || !myFriendTask.Running)
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, false);
			}
		}
	}

	/// <summary>
	/// Sets the level to the court's first level, deducts the fee and sends the StartChallenge
	/// event to the challenge flow state machine.
	/// </summary>
	private void StartChallenge()
	{
		if(!myHasStartedChallenge)
		{
			myHasStartedChallenge = true;
			MatchData.myCurrentLevelKey = "COURT_" + myCourtNum + "_1";

			RootSingleton.instance.CurrentPlayer.RequestCoinTransaction(MatchData.myChallengeFee);
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("StartChallenge");

		}
	}

	/// <summary>
	/// After a purchase succeeds: if coins still fall short of myEntryAmount, the popup is shown
	/// again. For a received challenge the plain accept root is shown. For a new challenge it
	/// starts directly.
	/// </summary>
	private void ReceiveMessage(EventMessage aMessage)
	{
		if(aMessage.PMMessageType == PMMessageType.PM_IN_APP_SUCCESS_BUTTON_CLICKED)
		{
			int currentCoins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
			if(myEntryAmount > currentCoins)
			{
				PopUpStruct data = new PopUpStruct();
				data.myScreen = PopUpScreen.PUS_NO_COINS;
				data.myMessage = SerializableData.PopupMessage.Create(MatchData.myChallengeFee);
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, data);
			}
			else if(MatchData.myCurrentLevelType == LevelType.LT_RECIVED_CHALLENGE)
			{
				myAcceptRoots[0].gameObject.SetActive(true);
				myAcceptRoots[1].gameObject.SetActive(false);
				SetAmount(MatchData.myOpponentChallengeData.myBetAmount);
			}
			else
			{
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN, true);
				Invoke("StartChallenge", 0.4f);
			}
		}
	}


	/// <summary>
	/// Sends the opponent's id to the backend. The response is expected to hold a marker followed
	/// by JSON.
	/// </summary>
	private IEnumerator GetFriend() 
	{
		WWWForm form = new WWWForm();
		form.AddField( "FBID", MatchData.myOpponentChallengeData.myFBID);
		

		using (WWW request = new WWW( InitHandler.backendAdress + "Challenge/GetOpponentData.php", form))
		{
			yield return request;
			
			if(string.IsNullOrEmpty(request.error))
			{
				CustomUtility.Log(request.text);
				if(request.text.Contains("<FOUND_PLAYER>"))
				{
					// The JSON is the text after the first marker.
					string[] parts = request.text.Split( new string[] {"<FOUND_PLAYER>"}, System.StringSplitOptions.None );
					string jsonString = parts[1];
					Dictionary<string,object> opponentData = (Dictionary<string, object>) PelvoViaNew.jsonDecode( jsonString ); 
					if(opponentData != null) 
					{	
						// The data is also stored on the current match info and passed to the
						// Facebook helper.
						myHasFriendData = true;

						MatchInfo info = RootSingleton.instance.CurrentMatchInfo;
						info.myOpponentData = opponentData;
						FacebookOrganizer.GetInstance().LoadUserData(opponentData);
					}
					CustomUtility.Log("USER_FOUND");
					CustomUtility.Log(jsonString);
				}
			}
			else
			{
				// Ending here finishes the task without data, so FriendTaskFinished closes the
				// loading screen.
				CustomUtility.Log( "ERROR, GetFriend " );
				yield break;
			}
		}
	}
}
