/*
 * Posts a pop-up request through the Postmaster when the state is entered and finishes at once, so
 * the state never waits on the pop-up.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class VDGUI_ShowTutorialEndPopup : FsmStateAction
	{
		public VDGUI_ShowTutorialEndPopup() { }

		public override void OnEnter()
		{
			// A tutorial opened from the options menu gets the NO_COINS variant of the end screen;
			// any other tutorial gets the standard one.
			if (!MatchData.myIsTutorialFromOptions)
			{
				// send popup
				PopUpStruct popup = new PopUpStruct();
				popup.myScreen = PopUpScreen.PUS_INGAME_TUTORIAL_END;
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popup);
			}
			else
			{
				// send non coin popup
				PopUpStruct popup = new PopUpStruct();
				popup.myScreen = PopUpScreen.PUS_INGAME_TUTORIAL_END_NO_COINS;
				Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popup);
			}
			Finish();
		}
	}
}
