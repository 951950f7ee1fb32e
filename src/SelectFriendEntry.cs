/*
 * Shows one row of the friend list, either a section title or a friend with a challenge, invite or
 * in-progress control. The profile picture renders and loads only while the row overlaps a
 * collider named AchievementTrigger. The button action depends on the state last passed to
 * SetupButton.
 */
using UnityEngine;

public class SelectFriendEntry: MonoBehaviour 
{
	public UILabel myName;
	
	public UIAnchor myLeftUIAnchor;
	public UIAnchor myRightUIAnchor;
	
	public GameObject myChallengeButton;
	public GameObject myInProgress;
	public GameObject myInviteButton;
	
	public GameObject myFriendRoot;
	public GameObject myTitleRoot;
	public UILabel myTitle;
	public UILabel myChallengeButtonLabel;

	public Renderer myProfilePic;
	private IngamePicture myIngamePicture;

	private string myID;
	
	[HideInInspector]
	public bool myGameInstalled;
	private bool myEnableRenderer;

	private ChallengeButtonState myState;

	private void Awake()
	{
		myIngamePicture = myProfilePic.GetComponent<IngamePicture>();
	}

	/// <summary>
	/// The picture starts hidden on every enable until a trigger overlap shows it.
	/// </summary>
	private void OnEnable()
	{
		myEnableRenderer = false;
		myProfilePic.enabled = false;
	}

	public void SetCamera(Camera aCamera)
	{
		// Both anchors have to be set before either gets the camera.
		if(myLeftUIAnchor != null && myRightUIAnchor != null)
		{
			myLeftUIAnchor.uiCamera = aCamera;
			myRightUIAnchor.uiCamera = aCamera;
		}
	}

	/// <summary>
	/// Turns the row into a section title by hiding the friend content.
	/// </summary>
	public void Setup(string aTitle)
	{
		myFriendRoot.SetActive(false);
		myTitleRoot.SetActive(true);
		myTitle.text = aTitle;
	}

	/// <summary>
	/// Challenge and invite each show their own button; any other state shows the in-progress
	/// marker.
	/// </summary>
	public void SetupButton(ChallengeButtonState aState)
	{
		myState = aState;
		if(myState == ChallengeButtonState.CBS_CHALLENGE)
		{
			myChallengeButton.SetActive(true);
			myInProgress.SetActive(false);
			myInviteButton.SetActive(false);
			myChallengeButtonLabel.text = "Challenge";
		}
		else if(myState == ChallengeButtonState.CBS_INVITE)
		{
			myChallengeButton.SetActive(false);
			myInProgress.SetActive(false);
			myInviteButton.SetActive(true);
		}
		else
		{
			myChallengeButton.SetActive(false);
			myInProgress.SetActive(true);
			myInviteButton.SetActive(false);
		}
	}
	
	public void Setup(string aName, string anID)
	{
		myFriendRoot.SetActive(true);
		myTitleRoot.SetActive(false);
		myName.text = aName;
		myID = anID;
	}
	
	private void OnTriggerStay(Collider col)
	{
	
	}
	
	private void OnTriggerEnter(Collider col)
	{
		// Rows set up only as titles have no id, so they load no picture.
		if(myID == null)
		{
			return;			
		}

		if(col.GetComponent<Collider>().name == "AchievementTrigger")
		{
			myProfilePic.enabled = true;
			myEnableRenderer = true;
			// The picture is requested on every entry into the trigger, not only the first.
			myIngamePicture.LoadPictureTask(myID, "https://graph.facebook.com/" + myID.ToString() + "/picture"); 
		}
	}
	
	private void OnTriggerExit(Collider col)
	{
		if(col.GetComponent<Collider>().name == "AchievementTrigger")
		{
			myProfilePic.enabled = false;
			myEnableRenderer = false;
		}
	}

	public void ButtonClick()
	{
		// A challenge sets up MatchData with the first word of the name and the id, then moves the
		// flow to challenge setup. An invite sends localized text through the Facebook helper. Any
		// other state does nothing.
		if(myState == ChallengeButtonState.CBS_CHALLENGE)
		{
			MatchData.myCurrentLevelType = LevelType.LT_CHALLENGE_FRIEND;
			MatchData.myOpponentChallengeData.myName = myName.text.Split(new string[] {" "}, System.StringSplitOptions.RemoveEmptyEntries)[0];
			MatchData.myOpponentChallengeData.myFBID = myID.ToString();
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_CHALLENGE_FRIEND).SendEvent("ChallengeSetup");	
		}
		else if(myState == ChallengeButtonState.CBS_INVITE)
		{
			string desc = Language.Get("CHALLENGE_INVITE_FRIEND_DESC");
			string caption = Language.Get("CHALLENGE_INVITE_FRIEND_CAPTION");
			FacebookOrganizer.GetInstance().InviteFriend(desc, caption, myID.ToString());
		}

	}
}
