/*
 * One player's identity: name, id (Facebook id, Play Games id or, for a guest, the device id), the
 * kind of account and the profile picture. Friends and opponents are plain Users filled by their
 * callers; creating one never touches the save. The current player's User is read from the save
 * by Player (Load), and Save writes whichever User it is called on into the save under the
 * identity keys that other players read back from the server (PlayerID, PlayerName,
 * PlayerIsFacebook, PlayerIsGameCenter).
 */
using System.Collections.Generic;
using UnityEngine;

public class User
{
	private string myUserName = string.Empty;

	public string myUserID = string.Empty;
	public bool myIsFacebookID = false;
	public bool myIsGameCenter = false;
	public bool myUserDefaultPicture = false;
	public bool myFBGameInstalled = false;
	public string myURL = string.Empty;

	/// <summary>
	/// Save keys that survive CheatReset: the identity and the account and device settings,
	/// text values and int (or bool) values.
	/// </summary>
	private static readonly string[] myTextKeysKeptOnCheatReset =
	{
		"PlayerID", "PlayerName", "PlayerPictureURL", "GuestProfilePicturePath", "DeviceToken"
	};
	private static readonly string[] myIntKeysKeptOnCheatReset =
	{
		"PlayerIsFacebook", "PlayerIsGameCenter", "PlayerDefaultPicture", "HasGCProfilePicture",
		"FirstTime", "FacebookReauthorize", "StartIntroLevel"
	};

	public User()
	{
	}

	public string UserName
	{
		get { return myUserName; }
		set { myUserName = value; }
	}

	/// <summary>
	/// Fills this User from the save. With no stored id the player is a guest on this device.
	/// </summary>
	public void Load()
	{
		myUserID = NordeRen.UserPrefs.GetString("PlayerID", string.Empty);
		if (string.IsNullOrEmpty(myUserID))
		{
			myUserID = SystemInfo.deviceUniqueIdentifier;
		}
		myUserName = NordeRen.UserPrefs.GetString("PlayerName", string.Empty) ?? string.Empty;
		myIsFacebookID = NordeRen.UserPrefs.GetBool("PlayerIsFacebook", false);
		myIsGameCenter = NordeRen.UserPrefs.GetBool("PlayerIsGameCenter", false);
		myURL = NordeRen.UserPrefs.GetString("PlayerPictureURL", string.Empty) ?? string.Empty;
		myUserDefaultPicture = NordeRen.UserPrefs.GetBool("PlayerDefaultPicture", false);
	}

	/// <summary>
	/// Writes this identity into the save and saves.
	/// </summary>
	public void Save()
	{
		NordeRen.UserPrefs.SetString("PlayerID", myUserID ?? string.Empty);
		NordeRen.UserPrefs.SetString("PlayerName", myUserName ?? string.Empty);
		NordeRen.UserPrefs.SetBool("PlayerIsFacebook", myIsFacebookID);
		NordeRen.UserPrefs.SetBool("PlayerIsGameCenter", myIsGameCenter);
		NordeRen.UserPrefs.SetString("PlayerPictureURL", myURL ?? string.Empty);
		NordeRen.UserPrefs.SetBool("PlayerDefaultPicture", myUserDefaultPicture);
		NordeRen.UserPrefs.Save();
	}

	/// <summary>
	/// Back to a guest on this device: neither Facebook nor Play Games, the device id, no picture
	/// URL. With aClearName the name is emptied too (the caller then asks for a new one). Saved.
	/// </summary>
	public void Reset(bool aClearName)
	{
		myIsFacebookID = false;
		myIsGameCenter = false;
		myFBGameInstalled = false;
		myUserDefaultPicture = false;
		myURL = string.Empty;
		myUserID = SystemInfo.deviceUniqueIdentifier;
		if (aClearName)
		{
			myUserName = string.Empty;
		}
		Save();
	}

	/// <summary>
	/// After a failed first sync of a new Facebook login: the Facebook identity, name included, is
	/// dropped and the player starts again as a guest on this device (who is then named
	/// "Guest" + database id by the init state).
	/// </summary>
	public void FirstStartFBReset()
	{
		Reset(true);
	}

	/// <summary>
	/// For a banned player: the save is wiped except for the identity and the account and device
	/// settings, so the next upload is a fresh player and "Banned" reads "false" again. The
	/// current player's statistics and progress defaults are written anew.
	/// </summary>
	public void CheatReset()
	{
		Dictionary<string, string> keptTexts = new Dictionary<string, string>();
		Dictionary<string, int> keptInts = new Dictionary<string, int>();
		foreach (string key in myTextKeysKeptOnCheatReset)
		{
			if (NordeRen.UserPrefs.HasKey(key))
			{
				keptTexts[key] = NordeRen.UserPrefs.GetString(key);
			}
		}
		foreach (string key in myIntKeysKeptOnCheatReset)
		{
			if (NordeRen.UserPrefs.HasKey(key))
			{
				keptInts[key] = NordeRen.UserPrefs.GetInt(key);
			}
		}

		NordeRen.UserPrefs.DeleteAll();
		foreach (KeyValuePair<string, string> pair in keptTexts)
		{
			NordeRen.UserPrefs.SetString(pair.Key, pair.Value);
		}
		foreach (KeyValuePair<string, int> pair in keptInts)
		{
			NordeRen.UserPrefs.SetInt(pair.Key, pair.Value);
		}
		Save();

		Player player = RootSingleton.instance.CurrentPlayer;
		if (player != null && player.myUser == this)
		{
			player.ResetProgress();
		}
	}
}
