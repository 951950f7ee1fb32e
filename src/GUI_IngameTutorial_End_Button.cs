/*
 * Closes the tutorial-end popup and, half a second later, moves on to betting or back to the main
 * menu. The path depends on whether the tutorial was opened from options. Only the normal path
 * grants 1000 coins. Both paths clear StartIntroLevel.
 */
using UnityEngine;
using PG;

public class GUI_IngameTutorial_End_Button : MonoBehaviour {

	void OnClick () {
		
		if(!MatchData.myIsTutorialFromOptions)
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP,PopUpScreen.PUS_INGAME_TUTORIAL_END);
		}
		else
		{
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP,PopUpScreen.PUS_INGAME_TUTORIAL_END_NO_COINS);
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOADING_SCREEN,true);
		}
		
		// The delay lets the popup hide and loading-screen messages go out before Load switches
		// flow.
		Invoke("Load",.5f);
		
		NordeRen.UserPrefs.SetBool("StartIntroLevel",false);
		if(!MatchData.myIsTutorialFromOptions)
		{
			RootSingleton.instance.CurrentPlayer.AddCoins(1000, false);
		}
	}
	
	void Load()
	{
		if(!MatchData.myIsTutorialFromOptions)
		{
			// Set before StartBetting is sent, so betting can tell it follows the tutorial.
			MatchData.myIsFromTutorial = true;
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_BETTING).SendEvent("StartBetting");
			
			//Analytics
			MixPanelHelper.LogClearedTutorial();
		}
		else
		{
			MasterAudio.TriggerPlaylistClip("Menu");
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_TOPBAR_RESET);
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_TOPBAR_SET,false);
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GUI_MainMenu");
		}
	}
	
	
}
