/*
 * Forwards a click on a row's button to its SelectFriendEntry.
 */
using UnityEngine;

public class SelectedFriendButton : MonoBehaviour
{
	public UILabel myLabel;
	public SelectFriendEntry myEntry;

	public void Setup(string aLabelText)
	{
		myLabel.text = aLabelText;
	}

	private void OnClick()
	{
		myEntry.ButtonClick();
	}
}
