/*
 * Fills the top bar with the player's name, picture, coins, rank and experience, and locks its
 * four buttons during the intro level. OnEnable reads the current player from RootSingleton, while
 * ReceiveMessage applies the same rules to a PlayerInfo from PM_PLAYER_INFO and reapplies the
 * button rule on PM_LOAD_USERPREFS. Subscriptions span Awake to OnDestroy, so updates arrive while
 * the bar is disabled.
 */
using UnityEngine;
using System;

public class Topbar_Info : MonoBehaviour {
	public UILabel myCoinLabel;
	public UILabel myRankLabel;
	public UILabel myRankName;
	public UILabel myPlayerName;
	public UISprite myProgressbar;
	public GameObject myLowCoinsSprite;
	public BoxCollider myFreeCoinsButton;
	public BoxCollider myAddCurrency;
	public BoxCollider myBackButton;
	public BoxCollider myProfileButton;
	public IngamePicture myPicture;

	void Awake () {
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_PLAYER_INFO);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
	}

	void OnDestroy () {
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_PLAYER_INFO);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
	}

	void OnEnable () {
		PlayCenterManager aPlayCenterManager = RootSingleton.instance.myPlayCenterManager;
		Player aPlayer = RootSingleton.instance.CurrentPlayer;
		// With no current player the labels and picture keep their old values and only the buttons
		// are updated.
		if (aPlayer != null) {
			myPlayerName.text = aPlayer.myUser.UserName;
			// Picture priority: a Facebook ID loads the large profile image by user ID, then a
			// Game Center user whose picture is available, otherwise the guest picture at the
			// stored GuestProfilePicturePath after unloading the current one.
			if (aPlayer.myUser.myIsFacebookID) {
				myPicture.LoadPictureTask(aPlayer.myUser.myUserID, "https://graph.facebook.com/" + aPlayer.myUser.myUserID + "/picture?type=large");
			} else {
				if (aPlayer.myUser.myIsGameCenter && aPlayCenterManager.HasPicture()) {
					myPicture.LoadGCPicture(aPlayCenterManager.myGameCenterID);
				} else {
					myPicture.UnloadPicture();
					myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath", String.Empty));
				}
			}
			myCoinLabel.text = CustomUtility.IntToSpacedString(aPlayer.GetCurrentCoinAmount()) + " " + CustomUtility.Coin;
			// Below 100 coins the low-coins marker shows; exactly 100 hides it.
			if (aPlayer.GetCurrentCoinAmount() < 100) {
				myLowCoinsSprite.SetActive(true);
			} else {
				myLowCoinsSprite.SetActive(false);
			}
			myRankLabel.text = aPlayer.GetRank().ToString();
			myRankName.text = aPlayer.GetRankName();
			// Both values are cast to float, so 250 exp of a 1000 maximum fills 0.25.
			myProgressbar.fillAmount = (float)aPlayer.GetExp() / (float)aPlayer.GetMaxExpFromRank();
		}
		// While StartIntroLevel is set the colliders of all four buttons are disabled, otherwise
		// all are enabled again.
		if (NordeRen.UserPrefs.GetBool("StartIntroLevel", false)) {
			myFreeCoinsButton.enabled = false;
			myAddCurrency.enabled = false;
			myBackButton.enabled = false;
			myProfileButton.enabled = false;
		} else {
			myFreeCoinsButton.enabled = true;
			myAddCurrency.enabled = true;
			myBackButton.enabled = true;
			myProfileButton.enabled = true;
		}
	}

	/// <summary>
	/// Updates only the rank name, taken from the current player; the other labels keep their text.
	/// </summary>
	void ChangedLanguage (LanguageCode code) {
		myRankName.text = RootSingleton.instance.CurrentPlayer.GetRankName();
	}

	void ReceiveMessage (EventMessage aMessage) {
		if (aMessage.PMMessageType == PMMessageType.PM_PLAYER_INFO) {
			PlayCenterManager aPlayCenterManager = RootSingleton.instance.myPlayCenterManager;
			// UserData must be a PlayerInfo here or the cast throws; the coin, picture and label
			// rules match OnEnable.
			PlayerInfo aInfo = (PlayerInfo)aMessage.UserData;
			myCoinLabel.text = CustomUtility.IntToSpacedString(aInfo.myCoins) + " " + CustomUtility.Coin;
			if (aInfo.myCoins < 100) {
				myLowCoinsSprite.SetActive(true);
			} else {
				myLowCoinsSprite.SetActive(false);
			}
			myRankLabel.text = aInfo.myRank.ToString();
			myRankName.text = aInfo.myRankName;
			if (aInfo.myUser.myIsFacebookID) {
				myPicture.LoadPictureTask(aInfo.myUser.myUserID, "https://graph.facebook.com/" + aInfo.myUser.myUserID + "/picture?type=large");
			} else {
				if (aInfo.myUser.myIsGameCenter && aPlayCenterManager.HasPicture()) {
					myPicture.LoadGCPicture(aPlayCenterManager.myGameCenterID);
				} else {
					myPicture.UnloadPicture();
					myPicture.LoadGuestPicture(NordeRen.UserPrefs.GetString("GuestProfilePicturePath", String.Empty));
				}
			}
			myPlayerName.text = aInfo.myUser.UserName;
			myProgressbar.fillAmount = (float)aInfo.myExp / (float)aInfo.myMaxExp;
		} else {
			if (aMessage.PMMessageType == PMMessageType.PM_LOAD_USERPREFS) {
				if (NordeRen.UserPrefs.GetBool("StartIntroLevel", false)) {
					myFreeCoinsButton.enabled = false;
					myAddCurrency.enabled = false;
					myBackButton.enabled = false;
					myProfileButton.enabled = false;
				} else {
					myFreeCoinsButton.enabled = true;
					myAddCurrency.enabled = true;
					myBackButton.enabled = true;
					myProfileButton.enabled = true;
				}
				return;
			}
		}
	}
}
