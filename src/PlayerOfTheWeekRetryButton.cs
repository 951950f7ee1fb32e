/*
 * The news hub's retry button: reloads the tab that is shown, the player of the week or the
 * Challenge Center.
 */
using UnityEngine;

public class PlayerOfTheWeekRetryButton : MonoBehaviour
{
	public PlayerOfTheWeekScreen myPlayerOfTheWeekScreen;
	public ChallengeCenterScreen myChallengeCenterScreen;

	private bool myIsPOTW = false;

	public void SetIsPOTW(bool aIsPOTW)
	{
		myIsPOTW = aIsPOTW;
	}

	private void OnClick()
	{
		if (myIsPOTW)
		{
			myPlayerOfTheWeekScreen.LoadPOTW();
		}
		else
		{
			myChallengeCenterScreen.ReInit();
		}
	}
}
