/*
 * The player-of-the-week popup's name: when shown, the name of the player the popup's message
 * named (the player himself or a friend).
 */
using UnityEngine;

public class PlayerOfTheWeekPopup : MonoBehaviour
{
	public AD_Popup_Potw myPopup;
	public UILabel myNameLabel;

	private void OnEnable()
	{
		if (myPopup.myState == PotwPopupState.ME)
		{
			myNameLabel.text = RootSingleton.instance.CurrentPlayer.myUser.UserName;
		}
		else if (FacebookOrganizer.GetInstance().CheckIfFriend(myPopup.myID))
		{
			myNameLabel.text = FacebookOrganizer.GetInstance().GetUser(myPopup.myID).UserName;
		}
	}
}
