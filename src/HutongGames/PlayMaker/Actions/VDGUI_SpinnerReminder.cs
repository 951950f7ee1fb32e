/*
 * Shows the daily-spin reminder pop-up once each time the lottery manager's HasShownDailySpin flag
 * has been set, then finishes immediately.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class VDGUI_SpinnerReminder : FsmStateAction
	{
		public VDGUI_SpinnerReminder() { }

		public override void OnEnter()
		{
			if (RootSingleton.instance.myLotteryManager.HasShownDailySpin)
			{
				// Both flags are cleared before posting, so entering this state again does nothing
				// until HasShownDailySpin is set again.
				RootSingleton.instance.myLotteryManager.CheckCollectedDailySpin = false;
				RootSingleton.instance.myLotteryManager.HasShownDailySpin = false;

				PopUpStruct popup = new PopUpStruct();
				popup.myScreen = PopUpScreen.PUS_MINI_GAME_SPINNER_REMINDER;
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popup);
			}

			Finish();
		}
	}
}
