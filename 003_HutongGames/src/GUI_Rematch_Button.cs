using UnityEngine;

public class GUI_Rematch_Button : MonoBehaviour 
{
	void OnClick()
	{
		Player player = RootSingleton.instance.CurrentPlayer;
		int myFee = MatchData.myEntryFee;
		int currentCoins = player.GetCurrentCoinAmount();

		if (currentCoins >= myFee)
		{
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INGAME).SendEvent("Rematch");
		}
		else
		{
			int diff = myFee - currentCoins;
			PopUpStruct spawnpopup = new PopUpStruct();
			spawnpopup.myScreen = PopUpScreen.PUS_NO_COINS;
			SerializableData.PopupMessage popupMessage = SerializableData.PopupMessage.Create<int>(diff);		
			spawnpopup.myMessage = popupMessage;
			
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, spawnpopup);	
		}
	}
}
