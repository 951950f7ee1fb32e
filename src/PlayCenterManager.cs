/*
 * Google Play Games sign-in for the current player (RootSingleton.myPlayCenterManager; it
 * registers itself in Awake). A successful sign-in makes the player a Play Games user: the
 * service's player id and name become the identity, saved, and on the first start the init state
 * is queued as the guest button does. ResetInfo and Logout drop that identity back to a guest on
 * this device. Pictures of Play Games players are kept per id. When myShouldAuthenticate is set
 * (the player was sent to the games app), sign-in is tried again as the app comes back.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class PlayCenterManager : MonoBehaviour
{
	/// <summary>
	/// Whether Play Games sign-in is available on this device.
	/// </summary>
	public bool myIsPlayCenter = true;

	/// <summary>
	/// The signed-in player's Play Games id; empty when not signed in.
	/// </summary>
	public string myGameCenterID = string.Empty;

	/// <summary>
	/// Set before the player leaves for the games app; sign-in is tried when the app returns.
	/// </summary>
	public bool myShouldAuthenticate = false;

	private Dictionary<string, FacebookPicture> myPictures = new Dictionary<string, FacebookPicture>();

	private void Awake()
	{
		if (RootSingleton.instance.myPlayCenterManager == null)
		{
			RootSingleton.instance.myPlayCenterManager = this;
		}

		Player player = RootSingleton.instance.CurrentPlayer;
		if (player != null && player.myUser.myIsGameCenter)
		{
			myGameCenterID = player.myUser.myUserID;
		}
	}

	private void OnDestroy()
	{
		if (RootSingleton.instance.myPlayCenterManager == this)
		{
			RootSingleton.instance.myPlayCenterManager = null;
		}
	}

	private void OnApplicationPause(bool aPaused)
	{
		if (!aPaused)
		{
			AuthenticateOnReturn();
		}
	}

	private void OnApplicationFocus(bool aFocused)
	{
		if (aFocused)
		{
			AuthenticateOnReturn();
		}
	}

	private void AuthenticateOnReturn()
	{
		if (!myShouldAuthenticate)
		{
			return;
		}
		myShouldAuthenticate = false;
		// The logging-in popup runs the sync of the new identity, as after the login button.
		if (TryLogin(false))
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_LOGGING_IN_GAMECENTER);
		}
	}

	/// <summary>
	/// Signs the player in with Play Games. True when signed in: the player is then a Play Games
	/// user (id, name, saved); on the first start the first-time flag is cleared and the init
	/// state queued. False when sign-in is not available or did not succeed; nothing changes.
	/// </summary>
	public bool TryLogin(bool anIsFirstStart)
	{
		if (!myIsPlayCenter)
		{
			CustomUtility.Log("PlayCenterManager: sign-in not available on this device");
			return false;
		}
		if (!PlayGameServices.isSignedIn())
		{
			CustomUtility.Log("PlayCenterManager: sign-in failed");
			return false;
		}
		GPGPlayerInfo info = PlayGameServices.getLocalPlayerInfo();
		if (info == null || string.IsNullOrEmpty(info.playerId))
		{
			CustomUtility.Log("PlayCenterManager: no player info");
			return false;
		}

		myGameCenterID = info.playerId;
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		user.myUserID = info.playerId;
		user.UserName = info.name ?? string.Empty;
		user.myIsGameCenter = true;
		user.myIsFacebookID = false;
		user.myURL = string.Empty;
		NordeRen.UserPrefs.SetBool("HasGCProfilePicture", HasPicture());
		user.Save();
		CustomUtility.Log("PlayCenterManager: signed in as " + user.myUserID);

		if (anIsFirstStart)
		{
			NordeRen.UserPrefs.SetBool("FirstTime", false);
			NordeRen.UserPrefs.Save();
			FacebookStateMachine stateMachine = RootSingleton.instance.myFacebookStateMachine;
			if (stateMachine != null)
			{
				stateMachine.AddState(new FB_InitState(), false);
			}
		}
		return true;
	}

	/// <summary>
	/// Drops the Play Games identity: a Play Games player becomes a guest on this device again.
	/// </summary>
	public void ResetInfo()
	{
		myGameCenterID = string.Empty;
		myPictures.Clear();
		NordeRen.UserPrefs.SetBool("HasGCProfilePicture", false);
		User user = RootSingleton.instance.CurrentPlayer.myUser;
		if (user.myIsGameCenter)
		{
			// Saves the save too.
			user.Reset(true);
		}
		else
		{
			NordeRen.UserPrefs.Save();
		}
	}

	/// <summary>
	/// Signs the player out of Play Games on this device.
	/// </summary>
	public void Logout()
	{
		ResetInfo();
	}

	/// <summary>
	/// True when the signed-in player's picture has been loaded.
	/// </summary>
	public bool HasPicture()
	{
		FacebookPicture picture;
		return !string.IsNullOrEmpty(myGameCenterID)
			&& myPictures.TryGetValue(myGameCenterID, out picture)
			&& picture.IsDone();
	}

	/// <summary>
	/// The picture of a Play Games player, loaded once per id and kept; with aReload a kept one
	/// is loaded again.
	/// </summary>
	public FacebookPicture GetPicture(string anID, bool aReload)
	{
		FacebookPicture picture;
		if (!aReload && myPictures.TryGetValue(anID, out picture))
		{
			return picture;
		}
		picture = new FacebookPicture();
		picture.LoadGameCenterPicture(anID);
		myPictures[anID] = picture;
		return picture;
	}
}
