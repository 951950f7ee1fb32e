/*
 * The first component of the first scene: the game's start. Its inspector settings (the game
 * backend's base address, the store the build is for, the width asked for profile pictures) are
 * copied in Awake to the statics that the rest of the game reads, so they hold before any other
 * component runs. The start sequence follows the settings in Awake.
 */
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

	private void Awake()
	{
		backendAdress = myBackendAdress;
		storeID = myStoreID;
		profilePicWidth = myProfilePicWidth;

		// ---- The start sequence goes here, after the settings. ----
	}
}
