/*
 * Drives the account-setup popup. It controls which login-specific root (guest, Facebook, Google
 * Play) and which profile picture are visible, toggles between the two gender models, handles name
 * submission and stores the guest profile picture path. OnEnable picks the state from the current
 * user, applying the Facebook state first and the Game Center state over it. An empty name replays
 * a fade tween on myAlpha, and Update copies that value into the warning sign each frame.
 */
using UnityEngine;
using System;
using Prime31;
using System.Collections.Generic;

public class SetupAccountPopup : MonoBehaviour 
{
	public UnityEngine.GameObject myMaleRoot;
	public UnityEngine.GameObject myFemaleRoot;
	public UnityEngine.GameObject myFacebookRoot;
	public UnityEngine.GameObject myGameCenterRoot;
	public UnityEngine.GameObject myGooglePlayRoot;
	public UnityEngine.GameObject myGuestRoot;
	public UnityEngine.GameObject myGuestProfilePictureRoot;

	public IngamePicture myFacebookPicture;
	public IngamePicture myGameCenterPicture;
	public IngamePicture myGooglePlayPicture;
	
	public UILabel myLabel;
	
	public bool myFirstTime;
	public bool myNameEntered;
	
	public UISprite myWarningSign;
	/// <summary>
	/// Animated by name through GoTween's floatProp, so the property name string must match.
	/// </summary>
	public float myAlpha { get; set; }
	
	private GoTweenChain myTweenChain;
	
	// Use this for initialization
	void Start () 
	{
		myAlpha = 0;
		GoTween inTween = new GoTween(this, 0.3f, new GoTweenConfig().floatProp("myAlpha", 1f));
		inTween.id = 0;
		GoTween outTween = new GoTween(this, 0.7f, new GoTweenConfig().floatProp("myAlpha", 0f));
		outTween.id = 1;
		
		myTweenChain = new GoTweenChain();
		// Chain: fade in over 0.3 s, two pauses of 0.1 s, then fade out over 0.7 s, about 1.2 s in
		// all.
		myTweenChain.append(inTween).appendDelay(0.1f);
		myTweenChain.appendDelay(0.1f).append(outTween);
		// Kept after it finishes so that ActivateWarningSign can restart the same chain
		// repeatedly.
		myTweenChain.autoRemoveOnComplete = false;
		myTweenChain.id = 2;
	}
	
	// Update is called once per frame
	void Update () 
	{
		myWarningSign.alpha = myAlpha;
	}
	
	public void SetFirstTimeState()
	{
		myFacebookRoot.SetActive(false);
		myGameCenterRoot.SetActive(false);
				
		myGuestRoot.SetActive(false);
		myGuestProfilePictureRoot.SetActive(true);
		myGooglePlayRoot.SetActive(false);
	}
	
	public void SetGuestState()
	{
		myFacebookRoot.SetActive(false);
		myGameCenterRoot.SetActive(false);
		
		myGuestRoot.SetActive(true);
		myGuestProfilePictureRoot.SetActive(true);
		myGooglePlayRoot.SetActive(false);
	}

	/// <summary>
	/// Reached for Game Center users but shows the Google Play root. The Google Play picture is
	/// shown only if the play center manager has a picture; otherwise the guest picture is shown.
	/// </summary>
	public void SetGameCenterState()
	{
		myNameEntered = true;
		
		myFacebookRoot.SetActive(false);
		myGameCenterRoot.SetActive(false);
		myGuestRoot.SetActive(false);
		myGooglePlayRoot.SetActive(true);

		if(!RootSingleton.instance.myPlayCenterManager.HasPicture())
		{
			myGuestProfilePictureRoot.SetActive(true);
			myGooglePlayPicture.gameObject.SetActive(false);
		}
		else
		{
			myGuestProfilePictureRoot.SetActive(false);
			myGooglePlayPicture.gameObject.SetActive(true);
			myGooglePlayPicture.LoadGCPicture(RootSingleton.instance.CurrentPlayer.myUser.myUserID);
		}

		// Sets the same guest-picture visibility as the branch above.
		myGuestProfilePictureRoot.SetActive(!RootSingleton.instance.myPlayCenterManager.HasPicture());
	}

	public void SetFacebookLoggedIn(bool aLoggedIn)
	{
		if(aLoggedIn == true)
		{
			myNameEntered = true;
			
			myFacebookRoot.SetActive(true);
			myGuestRoot.SetActive(false);
			myGameCenterRoot.SetActive(false);
			myGooglePlayRoot.SetActive(false);
			myGuestProfilePictureRoot.SetActive(false);
			
			User user = RootSingleton.instance.CurrentPlayer.myUser;

			myFacebookPicture.LoadPictureTask(user.myUserID, "https://graph.facebook.com/" + user.myUserID + "/picture?type=large");
		}
		else
		{
			myGuestRoot.SetActive(true);
			myFacebookRoot.SetActive(false);
			myGameCenterRoot.SetActive(false);
			myGooglePlayRoot.SetActive(false);
			myGuestProfilePictureRoot.SetActive(true);
			myFacebookPicture.UnloadPicture();
		}
	}
	
	void OnEnable()
	{	
		// A positive value marks a pending first showing; it is reset to 0 so that the first-time
		// state applies only once.
		int value = PlayerPrefs.GetInt("SetupAccountFirstTime", 0);

		if (value > 0)
		{
			myFirstTime = true;
			SetFirstTimeState();
			value = 0;
			PlayerPrefs.SetInt("SetupAccountFirstTime", value);
			PlayerPrefs.Save();
		}
		
		myNameEntered = false;

		// Later states override earlier ones, so a Game Center user ends in the Game Center state
		// even when also logged in to Facebook.
		SetFacebookLoggedIn(RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID);

		if(RootSingleton.instance.CurrentPlayer.myUser.myIsGameCenter == true)	
		{
			SetGameCenterState();
		}

		myLabel.text = Language.Get("POPUP_SETUPACCOUNT_ENTERNAME");
	}

	public void OnSubmit(string anInputString)
	{
		// Only the empty string is rejected; a name made of whitespace is accepted.
		if (anInputString != string.Empty)
		{
			// Compared case-insensitively; a matching name sends an extra BratazoHelper event and
			// is still saved as the user name.
			if(anInputString.ToLower() == "bratazo")
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("kind", "enableBratazoForMe");
				SeldeVik.BratazoHelper.SendBratazoEvent(dict);
			}
			User user= RootSingleton.instance.CurrentPlayer.myUser;
			user.UserName = anInputString;
			user.Save();
			
			myNameEntered = true;
			myFirstTime = false;
		}
		else
		{
			ActivateWarningSign();
		}
	}

	public void ActivateWarningSign()
	{
		myTweenChain.restart();
	}
	
	public void ActivateFemale()
	{
		myMaleRoot.SetActive(false);
		myFemaleRoot.SetActive(true);
	}
	
	public void ActivateMale()
	{
		myMaleRoot.SetActive(true);
		myFemaleRoot.SetActive(false);
	}
	
	public void SetActiveProfilePicture( string aProfilePath)
	{
		// Saved and flushed before the player's info is sent out.
		NordeRen.UserPrefs.SetString("GuestProfilePicturePath", aProfilePath);
		NordeRen.UserPrefs.Save();
		
		RootSingleton.instance.CurrentPlayer.SendOutNewInfo();
	}
}
