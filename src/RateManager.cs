/*
 * Answers rating-prompt queries from a static flag, shows the rate-our-game popup, and hides it
 * when the user rates, declines or asks for a reminder.
 */
using UnityEngine;

public class RateManager : MonoBehaviour 
{
	/// <summary>
	/// Static, so every RateManager instance shares it; nothing here changes it.
	/// </summary>
	public static bool myCanPromptUnitRate = true;

	void Awake()
	{
	}

	public bool ShouldUniRatePromptForRating()
	{
		CustomUtility.Log("UniRate ShouldUniRatePromptForRating: " + myCanPromptUnitRate.ToString());
		return myCanPromptUnitRate;
	}

	public void PromptedForRating()
	{
		CustomUtility.Log("UniRate ShouldUniRatePromptForRating: " + myCanPromptUnitRate.ToString());
		// With any popup counted open, the rate popup is queued and waits for a PM_POPUPQUEUE
		// message; otherwise a show message is sent at once.
		if(RootSingleton.instance.myPopupManager.myPopupCounter > 0)
		{
			PopupQueueData data;
			data.myIsShow = true;
			data.myObject = PopUpScreen.PUS_RATE_OUR_GAME;
			RootSingleton.instance.myPopupManager.AddPopupToQueue(data);
		}
		else
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_RATE_OUR_GAME);
		}
	}
	
	public void DetectAppUpdated()
	{
		CustomUtility.Log("UniRate Called: DetectAppUpdated");
	}
	public void UserAttemptToRate()
	{
		CustomUtility.Log("UniRate Pressed: UserAttemptToRate");
		ClosePopUp();
	}
	public void UserDeclinedToRate()
	{
		CustomUtility.Log("UniRate Pressed: UserDeclinedToRate");
		ClosePopUp();
	}
	public void UserWantReminderToRate()
	{
		CustomUtility.Log("UniRate Pressed: UserWantReminderToRate");
		ClosePopUp();
	}
	
	/// <summary>
	/// All three user choices close the same popup by message, which PopUpManager drops when its
	/// counter is zero.
	/// </summary>
	private void ClosePopUp()
	{
		CustomUtility.Log("ShouldUniRatePromptForRating: " + myCanPromptUnitRate.ToString());
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_RATE_OUR_GAME);
	}
}
