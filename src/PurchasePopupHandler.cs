/*
 * Shows either the spinner or the scratcher purchase visual, chosen by the popup identifier given
 * to Setup; disabling the popup hides both.
 */
using UnityEngine;

public class PurchasePopupHandler : MonoBehaviour
{
	public GameObject myScratcherObject;
	public GameObject mySpinnerObject;
	public GameObject myAmountLabel;

	/// <summary>
	/// Both are hidden here, so the next Setup starts with neither visual showing.
	/// </summary>
	void OnDisable()
	{
		myScratcherObject.SetActive(false);
		mySpinnerObject.SetActive(false);
	}

	/// <summary>
	/// Any identifier other than the two purchase screens leaves both objects unchanged.
	/// </summary>
	public void Setup(PopUpScreen aScreenID)
	{
		if (aScreenID == PopUpScreen.PUS_MINI_GAME_SPINNER_PURCHASE)
		{
			myScratcherObject.SetActive(false);
			mySpinnerObject.SetActive(true);
		}
		else if (aScreenID == PopUpScreen.PUS_MINI_GAME_SCRATCHER_PURCHASE)
		{
			mySpinnerObject.SetActive(false);
			myScratcherObject.SetActive(true);
		}
	}
}
