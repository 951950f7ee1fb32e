/*
 * The first component of the first scene: the game's start. Its inspector settings (the game
 * backend's base address, the store the build is for, the width asked for profile pictures) are
 * copied in Awake to the statics that the rest of the game reads, so they hold before any other
 * component runs. Awake then creates the global state (RootSingleton), whose player-of-the-week
 * flag (read by the News screen) follows PM_POTW_NOTIFICATION from then on, loads the server-tuned
 * settings with their defaults (a ServerPrefsSetup on this object) and the player's save, and
 * sets the current player, match and courts, before any other component of the scene wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class InitHandler : MonoBehaviour
{
	/// <summary>
	/// Base address of the game backend, ending in "/"; the backend's routes are appended to it.
	/// </summary>
	public static string backendAdress;

	/// <summary>
	/// The store this build is for.
	/// </summary>
	public static STORE_ID storeID = STORE_ID.GOOGLE_PLAY;

	/// <summary>
	/// Width in pixels, as text, asked for in profile picture requests.
	/// </summary>
	public static string profilePicWidth = "200";

	public string myBackendAdress = string.Empty;
	public STORE_ID myStoreID = STORE_ID.GOOGLE_PLAY;
	public string myProfilePicWidth = "200";

	/// <summary>
	/// The game's courts, one per court scene.
	/// </summary>
	public List<CourtData> myCourts = new List<CourtData>();

	private void Awake()
	{
		backendAdress = myBackendAdress;
		storeID = myStoreID;
		profilePicWidth = myProfilePicWidth;

		RootSingleton.Create();
		RootSingleton.instance.StartedFromStartupScene = true;
		Postmaster.GetInstance().AddSubsriber(aMessage => RootSingleton.instance.myHasPOTW = (bool)aMessage.UserData, PMMessageType.PM_POTW_NOTIFICATION);

		// Server-tuned settings: the copy saved by the last sync, then the defaults for absent keys.
		NordeRen.ServerPrefs.Load();
		ServerPrefsSetup defaults = GetComponent<ServerPrefsSetup>();
		if (defaults != null)
		{
			defaults.Init();
		}

		NordeRen.UserPrefs.Load();
		RootSingleton.instance.CurrentPlayer = new Player();
		RootSingleton.instance.CurrentMatchInfo = new MatchInfo();
		RootSingleton.instance.myCourtData = myCourts;
		RootSingleton.instance.myAchievementManager = new AchievementManager();
		LodManager.Init();
		MixPanelHelper.Init(string.Empty, false);
		SeldeVik.BratazoHelper.AppStarted(true);
	}
}
