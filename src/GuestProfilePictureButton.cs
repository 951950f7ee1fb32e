/*
 * A click marks this guest picture selected, hides the other markers and hands its path to the
 * setup popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuestProfilePictureButton : MonoBehaviour
{
	public string myPicturePath;
	public List<GameObject> myOtherSelectedProfiles;
	public GameObject mySelectedProfile;
	public SetupAccountPopup mySetupAccountPopup;
	
	void OnClick()
	{
		Activate();
		mySetupAccountPopup.SetActiveProfilePicture(myPicturePath);
	}

	void Activate()
	{
		mySelectedProfile.SetActive(true);
		for (int i = 0; i < myOtherSelectedProfiles.Count; i++)
		{
			myOtherSelectedProfiles[i].SetActive(false);
		}
	}

	void OnEnable()
	{
		// On enable the marker follows the saved path, so only the button matching it shows as
		// selected.
		string path = NordeRen.UserPrefs.GetString("GuestProfilePicturePath", string.Empty);
		if (path == myPicturePath)
		{
			Activate();
		}
		else
		{
			mySelectedProfile.SetActive(false);
		}
	}
}
