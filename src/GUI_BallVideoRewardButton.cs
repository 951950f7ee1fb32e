/*
 * Lets the player earn the current ball upgrade by watching rewarded videos. A click saves the
 * ball level the shop is showing and requests a video for the "balls" placement. A guard flag
 * blocks further requests until a result or failure arrives. A fully watched video adds one to a
 * per-ball count in user prefs; when that count reaches the level's required number, the shop
 * upgrades at once, otherwise only the video label is refreshed. Ad callbacks are subscribed only
 * while the component is enabled, and each failure callback clears the flag and posts the no-video
 * popup.
 */
using UnityEngine;
using PG;

public class GUI_BallVideoRewardButton : MonoBehaviour {
	
	public BallShopManager myBallShop;
	/// <summary>
	/// Saved at click time so the watched video counts toward the level it was requested for.
	/// </summary>
	private BallLevel myCurrentBallLevel;

	/// <summary>
	/// True from a click until a finish or failure callback; OnAdFinished also uses it to ignore
	/// videos this button did not request.
	/// </summary>
	private bool myIsWatchingVideo = false;
	
	void Start () {
		
	}
	
	void OnClick() {
		if(!myIsWatchingVideo)
		{
			myIsWatchingVideo = true;
			myCurrentBallLevel = myBallShop.GetCurrentBallLevel();
			FyberManager.ShowRewardedVideoAD("balls");
		}
	}

	private void NoVideo()
	{
		PopUpStruct popupStruct = new PopUpStruct();
		popupStruct.myScreen = PopUpScreen.PUS_NO_VIDEO;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popupStruct);
	}
	
	void OnEnable()
	{
		// Subscriptions here are paired with removals in OnDisable, so a disabled button does not
		// react to ad events.
		FyberPlugin.FyberCallback.NativeError += OnNativeExceptionReceived;
		FyberPlugin.FyberCallback.AdNotAvailable += OnAdNotAvailable;
		FyberPlugin.FyberCallback.RequestFail += OnRequestFail;
		FyberPlugin.FyberCallback.AdStarted += OnAdStarted;
		FyberPlugin.FyberCallback.AdFinished += OnAdFinished;
	}
	
	void OnDisable() {
		FyberPlugin.FyberCallback.NativeError -= OnNativeExceptionReceived;
		FyberPlugin.FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberPlugin.FyberCallback.RequestFail -= OnRequestFail;
		FyberPlugin.FyberCallback.AdStarted -= OnAdStarted;
		FyberPlugin.FyberCallback.AdFinished -= OnAdFinished;
	}
	
	/// <summary>
	/// Takes no action for any ad format.
	/// </summary>
	private void OnAdStarted(FyberPlugin.Ad ad)
	{
		switch (ad.AdFormat)
		{
		case FyberPlugin.AdFormat.OFFERWALL:
			break;
		case FyberPlugin.AdFormat.REWARDED_VIDEO:
			break;
		default:
			break;
		}
	}

	private void OnAdFinished(FyberPlugin.AdResult result)
	{
		// Only the video this button asked for: the coin shop's rewarded videos finish here too.
		if (myIsWatchingVideo && result.AdFormat == FyberPlugin.AdFormat.REWARDED_VIDEO) {
			myIsWatchingVideo = false;
			
			// Ad finished showing. Check the status code to see whether the user watched the entire video
			if (result.Message.Equals("CLOSE_FINISHED")) {
				// The count is stored under the ball name plus "VideosWatched" and starts at 0;
				// e.g. with myNrOfVideos 3 and a stored 2, this becomes 3, amountLeft is 0 and the
				// upgrade runs.
				int videosWatched = NordeRen.UserPrefs.GetInt(myCurrentBallLevel.myName + "VideosWatched", 0);
				videosWatched++;
				int amountLeft = myCurrentBallLevel.myNrOfVideos - videosWatched;
				if(amountLeft <= 0)
				{
					NordeRen.UserPrefs.SetInt(myCurrentBallLevel.myName + "VideosWatched", videosWatched);
					myBallShop.UpgradeInstant(true);
					
				}
				else
				{
					NordeRen.UserPrefs.SetInt(myCurrentBallLevel.myName + "VideosWatched", videosWatched);
					myBallShop.UpdateVideoLabel();
				}
				NordeRen.UserPrefs.Save();
			}

		}
	}

	/// <summary>
	/// Credits a video the same way as a finished ad but without checking any ad result; it needs
	/// myCurrentBallLevel, which is set by an earlier click.
	/// </summary>
	void EditorFinished()
	{
		myIsWatchingVideo = false;
		int videosWatched = NordeRen.UserPrefs.GetInt(myCurrentBallLevel.myName + "VideosWatched", 0);
		videosWatched++;
		int amountLeft = myCurrentBallLevel.myNrOfVideos - videosWatched;
		if(amountLeft <= 0)
		{
			NordeRen.UserPrefs.SetInt(myCurrentBallLevel.myName + "VideosWatched", videosWatched);
			myBallShop.UpgradeInstant(true);
			
		}
		else
		{
			NordeRen.UserPrefs.SetInt(myCurrentBallLevel.myName + "VideosWatched", videosWatched);
			myBallShop.UpdateVideoLabel();
		}
		NordeRen.UserPrefs.Save();
	}

	private void OnAdNotAvailable(FyberPlugin.AdFormat adFormat)
	{
		myIsWatchingVideo = false;
		NoVideo();
	}


	private void OnRequestFail(FyberPlugin.RequestError error)
	{
		myIsWatchingVideo = false;
		NoVideo();
	}
	
	private void OnNativeExceptionReceived(string message)
	{
        myIsWatchingVideo = false;
        NoVideo();
	}
	
}
