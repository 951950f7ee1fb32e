/*
 * Switches the news panel between the challenge center and player-of-the-week screens,
 * highlighting the chosen tab and loading its screen. A PM_SELECT_NEWS_SCREEN message stores which
 * tab to open, and PM_PLAYER_OF_THE_WEEK_ACTIVATE then opens it. Each enable after the first hides
 * both screens and refreshes the notification badges.
 */
using UnityEngine;

public class NewsRoot : MonoBehaviour {

	public PlayerOfTheWeekScreen myPlayerOfTheWeekScreen;
	public ChallengeCenterScreen myChallengeCenterScreen;
	public OnClickToParent myChallengeCenterButton;
	public OnClickToParent myPlayerOfTheWeekButton;
	public PlayerOfTheWeekRetryButton myPlayerOfTheWeekRetryButton;

	public UISprite myChallengeCenterBG;
	public UISprite myPOTWBG;

	public GameObject myChallengeCenterNotisObject;
	public UILabel myChallengeCenterNotisLabel;
	public GameObject myPotwNotisObject;

	public GameObject myLoginFBObject;

	private GameObject myPlayerOfTheWeekScreenObj = null;
	private GameObject myChallengeCenterScreenObj = null;

	/// <summary>
	/// 0 means the challenge center opens on activation; any other value opens player of the week
	/// and is then reset to 0.
	/// </summary>
	private int myShowScreen = 0;

	private bool once = false;
	// Use this for initialization
	void Awake () 
	{
		this.myPlayerOfTheWeekScreenObj = myPlayerOfTheWeekScreen.gameObject;
		this.myChallengeCenterScreenObj = myChallengeCenterScreen.gameObject;

		this.myChallengeCenterButton.onClick += this.ChallengeCenterClicked;
		this.myPlayerOfTheWeekButton.onClick += this.POTWClicked;
	}
	
	void OnEnable() 
	{
		// The first enable only sets the flag; later enables hide both screens and refresh the
		// badges.
		if(!this.once)
		{
			this.once = true;
			return;
		}

		this.once = true;

		this.myPlayerOfTheWeekScreenObj.SetActive(false);
		this.myChallengeCenterScreenObj.SetActive(false);

		this.myPotwNotisObject.SetActive(RootSingleton.instance.myHasPOTW);

		// The challenge badge is hidden at a count of 0; otherwise it shows the count, for example
		// "3".
		if (RootSingleton.instance.myChallengeNotificationCount == 0)
		{
			this.myChallengeCenterNotisObject.SetActive(false);
		}
		else
		{
			this.myChallengeCenterNotisObject.SetActive(true);
			this.myChallengeCenterNotisLabel.text = RootSingleton.instance.myChallengeNotificationCount.ToString();
		}

		SeldeVik.BratazoScreenTracker.SetLastScreen(SeldeVik.BratazoScreenTracker.TrackScreen.News);
	}

	void OnDisable()
	{
		this.myPlayerOfTheWeekScreenObj.SetActive(false);
		this.myChallengeCenterScreenObj.SetActive(false);
	}

	void Start()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_PLAYER_OF_THE_WEEK_ACTIVATE);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_SELECT_NEWS_SCREEN);
	}

	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_PLAYER_OF_THE_WEEK_ACTIVATE);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_SELECT_NEWS_SCREEN);
	}

	private void ReceiveMessage(EventMessage aMsg)
	{
		if (aMsg.PMMessageType == PMMessageType.PM_PLAYER_OF_THE_WEEK_ACTIVATE)
		{
			if(myShowScreen == 0)
			{
				ChallengeCenterClicked();
				this.myShowScreen = 0;
			}
			else
			{
				myShowScreen = 0;
				POTWClicked();
			}
		}
		else if(aMsg.PMMessageType == PMMessageType.PM_SELECT_NEWS_SCREEN)
		{
			// UserData must hold a boxed int, or the cast throws.
			myShowScreen = (int)aMsg.UserData;
		}
	}

	/// <summary>
	/// Opening the challenge center calls ReInit every time, so its list reloads. The Facebook
	/// login prompt appears only for users without a Facebook ID.
	/// </summary>
	private void ChallengeCenterClicked()
	{
		this.myPlayerOfTheWeekScreenObj.SetActive(false);
		this.myChallengeCenterScreenObj.SetActive(true);

		this.myChallengeCenterScreen.ReInit();

		this.myPlayerOfTheWeekRetryButton.SetIsPOTW(false);
		this.myChallengeCenterBG.spriteName = "BUTTON_Bar_Selected";
		this.myPOTWBG.spriteName = "BUTTON_Bar_NotSelected";


		if(RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
		{
			this.myLoginFBObject.SetActive(false);
		}
		else
		{
			this.myLoginFBObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opening player of the week loads it and always hides the Facebook login prompt.
	/// </summary>
	private void POTWClicked()
	{
		this.myChallengeCenterScreenObj.SetActive(false);
		this.myPlayerOfTheWeekScreenObj.SetActive(true);

		this.myPlayerOfTheWeekScreen.LoadPOTW();

		this.myPlayerOfTheWeekRetryButton.SetIsPOTW(true);
		this.myChallengeCenterBG.spriteName = "BUTTON_Bar_NotSelected";
		this.myPOTWBG.spriteName = "BUTTON_Bar_Selected";

		this.myLoginFBObject.SetActive(false);
	}
}
