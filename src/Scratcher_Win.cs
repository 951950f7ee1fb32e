/*
 * Fills the prize label from a lottery prize and activates the win panel; play-again handlers are
 * attached to the button's action separately.
 */
using UnityEngine;

public class Scratcher_Win : MonoBehaviour
{
	public UILabel myPrizeLabel;

	public GUI_Action_Button myPlayAgainButton;

	void Awake()
	{
        
	}

	public void ActivateAndShowPrize(LotteryPrize aPrize)
	{
		myPrizeLabel.text = GetPrizeAmount(aPrize.Amount);

		gameObject.SetActive(true);		
	}

	public void SetPlayAgainCallback(System.Action<string> aCallbackFunction)
	{
		// Uses +=, so each call adds another handler alongside earlier ones.
		myPlayAgainButton.myAction += aCallbackFunction;
	}
	
	string GetPrizeAmount(int aAmount)
	{
		string amount = aAmount.ToString();
		
		// Integer division drops the remainder, e.g. 2500 becomes "2 000".
		if (aAmount >= 1000)
		{
			aAmount /= 1000;
			amount = aAmount.ToString() + " 000";
		}
		
		
		return amount;
	}
}
