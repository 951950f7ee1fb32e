/*
 * Hides the in-game tutorial start popup, then sends the start event to the gameplay tutorial
 * state machine.
 */
using UnityEngine;

public class GUI_IngameTutorial_Start_Button : MonoBehaviour
{
	private void OnClick()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_INGAME_TUTORIAL_START);
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_GAMEPLAY_TUTORIAL).SendEvent("IngameTutorialStartGame");
	}
}
