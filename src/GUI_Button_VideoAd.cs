/*
 * Rewarded-video button. A click asks Fyber for a "coins" video, except on the Samsung store,
 * where the no-video popup shows at once. While the button is enabled, an unavailable ad or a
 * failed request also shows that popup. A successful virtual-currency reply restores the music
 * volume, grants coins and shows the free-coins popup.
 */
using UnityEngine;
using FyberPlugin;

public class GUI_Button_VideoAd : MonoBehaviour
{
    private void Awake()
    {
        if (InitHandler.storeID == STORE_ID.SAMSUNG_APPSTORE)
        {
            return;
        }
    }

	private void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable means only active buttons react, and
		// every enabled instance reacts to each callback.
		FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.VirtualCurrencySuccess += OnCurrencyResponse;
	} 
	  
	private void OnDisable()
	{
		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.VirtualCurrencySuccess -= OnCurrencyResponse;
	}

    private void OnDestroy()
    {
        if (InitHandler.storeID == STORE_ID.SAMSUNG_APPSTORE)
        {
            return;
        }

		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.VirtualCurrencySuccess -= OnCurrencyResponse;
    }

	private void OnAdNotAvailable(AdFormat adFormat)
	{
		NoVideo();
	}

    private void OnClick()
    {
        // Samsung store builds never request a video.
        if (InitHandler.storeID == STORE_ID.SAMSUNG_APPSTORE)
        {
            NoVideo();
            return;
        }
        
        FyberManager.ShowRewardedVideoAD("coins");
    }

    /// <summary>
    /// Shared by the Samsung path, the unavailable-ad callback and the failed-request callback.
    /// </summary>
    private void NoVideo()
    {
        PopUpStruct lStruct = new PopUpStruct();
        lStruct.myScreen = PopUpScreen.PUS_NO_VIDEO;
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, lStruct);
    }

	private void OnRequestFail(FyberPlugin.RequestError error)
	{
		NoVideo();
	}

    private void OnCurrencyResponse(FyberPlugin.VirtualCurrencyResponse response)
    {
        // Reads the saved music volume; if "PlayerMusicVolume" was never stored, GetFloat returns
        // 0 and the playlist goes silent.
        MasterAudio.PlaylistMasterVolume = PlayerPrefs.GetFloat("PlayerMusicVolume");
        // Grants a fixed 15 coins whatever the reply holds; DeltaOfCoins is only logged, truncated
        // to an int.
        RootSingleton.instance.CurrentPlayer.AddCoins(15, false);
        Debug.Log("**********************************************");
        Debug.Log("***                                        ***");
        Debug.Log("*** Fyber Delta Of Coins                   ***");
        Debug.Log("*** " + (int)response.DeltaOfCoins + "                                    ***");
        Debug.Log("***                                        ***");
        Debug.Log("***                                        ***");
        Debug.Log("**********************************************");

        PopUpStruct lStruct = new PopUpStruct();
        lStruct.myScreen = PopUpScreen.PUS_FREE_COINS_VIDEO;
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, lStruct);
    }
}
