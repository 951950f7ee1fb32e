/*
 * One row of the Challenge Center: either a title (active or completed challenges) or a challenge
 * with the other player's name and picture and the part for its state: play a received challenge,
 * wait for one in progress, collect a won one, or challenge the friend again. A click on a row
 * button plays a received challenge or sets up a new one, as the friend list does.
 */
using UnityEngine;

public class ChallengeCenterEntry : MonoBehaviour
{
	public GameObject myActiveTitle;
	public GameObject myCompletedTitle;
	public GameObject myRowRoot;
	public UILabel myName;
	public IngamePicture myPicture;

	public GameObject myPlayButton;
	public GameObject myInProgress;
	public GameObject myCollectButton;
	public GameObject myChallengeButton;
	public GameObject myGivenUp;

	private ChallengeData myData;
	private ChallengeButtonState myState;
	private ChallengeCenterScreen myScreen;
	private string myOtherID;

	private void Awake()
	{
		foreach (OnClickToParent button in GetComponentsInChildren<OnClickToParent>(true))
		{
			button.onClick += ButtonClick;
		}
	}

	private void OnEnable()
	{
		myGivenUp.SetActive(false);
	}

	public void Setup(bool anIsActiveTitle, ChallengeCenterScreen aScreen)
	{
		myScreen = aScreen;
		myData = null;
		myRowRoot.SetActive(false);
		myActiveTitle.SetActive(anIsActiveTitle);
		myCompletedTitle.SetActive(!anIsActiveTitle);
	}

	public void Setup(string aName, string anOtherID, ChallengeData aData, ChallengeButtonState aState, ChallengeCenterScreen aScreen)
	{
		myScreen = aScreen;
		myData = aData;
		myState = aState;
		myOtherID = anOtherID;

		myActiveTitle.SetActive(false);
		myCompletedTitle.SetActive(false);
		myRowRoot.SetActive(true);
		myName.text = aName;
		myPicture.LoadPictureTask(anOtherID, "https://graph.facebook.com/" + anOtherID + "/picture");

		myPlayButton.SetActive(aState == ChallengeButtonState.CBS_RECIVED);
		myInProgress.SetActive(aState == ChallengeButtonState.CBS_IN_PROGRESS);
		myCollectButton.SetActive(aState == ChallengeButtonState.CBS_COLLECT);
		myChallengeButton.SetActive(aState == ChallengeButtonState.CBS_CHALLENGE);
	}

	public void GivUp()
	{
		myGivenUp.SetActive(true);
	}

	public bool CompareChallengeIDs(string aSenderID, string aReciverID)
	{
		return myData != null && myData.mySenderID == aSenderID && myData.myReciverID == aReciverID;
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public ChallengeButtonState CurretnState()
	{
		return myState;
	}

	public string GetCompletedRowID()
	{
		return myData.myID;
	}

	public void ButtonClick()
	{
		if (myState == ChallengeButtonState.CBS_RECIVED)
		{
			MatchData.myCurrentLevelType = LevelType.LT_RECIVED_CHALLENGE;
			MatchData.myOpponentChallengeData.myBetAmount = (int)(double)myData.mySenderData["BetAmount"];
			MixPanelHelper.LogChallengeReceived();
		}
		else if (myState == ChallengeButtonState.CBS_CHALLENGE && !myScreen.HasAChallengeActive(RootSingleton.instance.CurrentPlayer.myUser.myUserID, myOtherID))
		{
			MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
		}
		else
		{
			return;
		}

		MatchData.myOpponentChallengeData.myName = myName.text.Split(new string[] {" "}, System.StringSplitOptions.RemoveEmptyEntries)[0];
		MatchData.myOpponentChallengeData.myFBID = myOtherID;
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("ChallengeSetup");
	}
}
