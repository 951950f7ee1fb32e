/*
 * Confirms leaving a tournament: it cancels the countdown and sends LeaveTournament to the betting
 * state machine.
 */
using UnityEngine;

public class GUI_Leave_Tournament_Popup_Button : MonoBehaviour
{
	public void OnClick()
	{
		this.myTournament.myCountdown.Cancel();
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent("LeaveTournament");
	}

	public SearchTournament myTournament;
}
