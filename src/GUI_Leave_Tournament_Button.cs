/*
 * Leaves a tournament at once when it has not started or is already done, cancelling its countdown
 * first. While it is running, a leave-confirmation popup is shown instead.
 */
using UnityEngine;

public class GUI_Leave_Tournament_Button : MonoBehaviour
{
	public void OnClick()
	{
		if (!this.myTournament.myHasStarted)
		{
			this.Leave("QuickLeave");
		}
		else if (this.myTournament.myTournamentDoneFlag)
		{
			this.Leave("LeaveTournament");
		}
		else
		{
			PopUpStruct popUpStruct = new PopUpStruct(PopUpScreen.PUS_LEAVE_TOURNAMENT);
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
		}
	}

	private void Leave(string anEvent)
	{
		// The countdown is cancelled before the state machine moves on.
		this.myTournament.myCountdown.Cancel();
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent(anEvent);
	}

	public SearchTournament myTournament;
}
