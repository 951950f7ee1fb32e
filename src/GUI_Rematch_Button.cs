/*
 * Starts a rematch when the player can pay the match entry fee; otherwise it asks the popup system
 * for the no-coins screen.
 */
using UnityEngine;

public class GUI_Rematch_Button : MonoBehaviour 
{
	void OnClick()
	{
		Player player = RootSingleton.instance.CurrentPlayer;
		int fee = MatchData.myEntryFee;
		int currentCoins = player.GetCurrentCoinAmount();

		if (currentCoins >= fee)
		{
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INGAME).SendEvent("Rematch");
		}
		else
		{
			// The shortfall shown in the popup, e.g. a fee of 500 with 320 coins gives 180.
			int missingCoins = fee - currentCoins;
			PopUpStruct noCoinsPopup = new PopUpStruct();
			noCoinsPopup.myScreen = PopUpScreen.PUS_NO_COINS;
			SerializableData.PopupMessage popupMessage = SerializableData.PopupMessage.Create<int>(missingCoins);		
			noCoinsPopup.myMessage = popupMessage;
			
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, noCoinsPopup);	
		}
	}
}
