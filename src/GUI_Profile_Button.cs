/*
 * On click, and only while active, opens the profile popup for the clicked picture's loaded ID.
 * Toggle switches that state and shows or hides the optional info icon to match.
 */
using SerializableData;
using UnityEngine;

public class GUI_Profile_Button : MonoBehaviour
{
	private void OnClick()
	{
		if (this.myIsActive)
		{
			PopUpStruct popUpStruct = new PopUpStruct(PopUpScreen.PUS_PROFILE);
			popUpStruct.myMessage = PopupMessage.Create(this.myClickedPicture.myLoadedPictureID);
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
		}
	}

	public void Toggle(bool aState)
	{
		this.myIsActive = aState;
		if (this.myInfoIcon)
		{
			this.myInfoIcon.SetActive(aState);
		}
	}

	public IngamePicture myClickedPicture;

	public GameObject myInfoIcon;

	public bool myIsActive = true;
}
