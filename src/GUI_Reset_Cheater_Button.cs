/*
 * Forwards clicks to the assigned PlayerResetRoot's ClickButton.
 */
using UnityEngine;

public class GUI_Reset_Cheater_Button : MonoBehaviour {
	
	public PlayerResetRoot myRoot;
	
	void OnClick() 
	{
		myRoot.ClickButton();	
	}

}
