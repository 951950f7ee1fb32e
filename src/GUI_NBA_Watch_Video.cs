/*
 * Plays a video from a local cache and downloads it first when it is not there. SetVideoFileName
 * must run before a click, because it sets both the download URL and the cache path. A click
 * either plays the cached file or shows the downloading popup and starts DownloadMovie. That
 * coroutine saves the bytes and switches the popup to its success or failed panel, while Update
 * moves the progress bar. Handlers on the Continue and Try Again buttons are attached only for
 * those outcomes. They are removed when used, when this component is disabled, or when the popup
 * is hidden.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class GUI_NBA_Watch_Video : MonoBehaviour
{
	private void Awake()
	{
		// Caches the popup's Failed, Success and Loading panels and the progress bar once. The
		// downloading popup must already exist with these child names.
		GameObject contents = RootSingleton.instance.myPopupManager.GetPopup(PopUpScreen.PUS_DOWNLOADING_VIDEO).transform.FindChild("Contents").gameObject;
		this.myFailedObject = contents.transform.FindChild("Failed").gameObject;
		this.mySuccessObject = contents.transform.FindChild("Success").gameObject;
		this.myLoadingObject = contents.transform.FindChild("Loading").gameObject;
		this.myProgressObject = this.myLoadingObject.transform.FindChild("Progress").gameObject;
		this.myScrollBar = this.myProgressObject.GetComponent<UIScrollBar>();
		this.myFailedObject.SetActive(false);
		this.mySuccessObject.SetActive(false);
		this.myLoadingObject.SetActive(true);
		// Lets this component detach its button handlers when the popup is closed from anywhere.
		// OnDestroy removes the subscription.
		Postmaster.GetInstance().AddSubsriber(this.ReceiveMessage, PMMessageType.PM_GUI_HIDE_POP_UP);
	}

	private void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(this.ReceiveMessage, PMMessageType.PM_GUI_HIDE_POP_UP);
	}

	private void OnDisable()
	{
		// Removing a delegate that was never added does nothing, so both handlers are detached
		// whichever outcome occurred.
		this.myFailedObject.transform.FindChild("Button_TryAgain").GetComponent<GUI_NBA_Try_Again_Button>().tryAgainEvent -= this.TryAgain;
		this.mySuccessObject.transform.FindChild("Button_Continue").GetComponent<GUI_NBA_Continue_Button>().continueEvent -= this.WatchVideo;
	}

	public void SetVideoFileName(string aFileName)
	{
		// For example, file name a.mp4 gives the backend address followed by videos/a.mp4.
		this.myVideoURL = InitHandler.backendAdress + "videos/" + aFileName;
		this.mySavePath = string.Empty;
		// The cache file is the persistent data folder plus the encoded file name plus .mp4.
		this.mySavePath = Application.persistentDataPath + "/" + CustomUtility.Base64Encode(aFileName) + ".mp4";
	}

	private void OnClick()
	{
		// Any file already at the cache path is treated as a finished download and plays without a
		// network request.
		FileInfo fileInfo = new FileInfo(this.mySavePath);
		if (fileInfo.Exists)
		{
			Handheld.PlayFullScreenMovie(this.mySavePath, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
		}
		else
		{
			this.ShowLoadingPopup();
			base.StartCoroutine(this.DownloadMovie());
		}
	}

	private IEnumerator DownloadMovie()
	{
		// myDownloader stays non-null for the whole transfer, which is what lets Update show
		// progress.
		this.myDownloader = new WWW(this.myVideoURL);
		yield return this.myDownloader;
		// Success needs no error text and at least one byte, so an empty response counts as a
		// failure.
		if (string.IsNullOrEmpty(this.myDownloader.error) && this.myDownloader.bytes.Length > 0)
		{
			// FileMode.Create overwrites any earlier file at this path.
			FileStream fileStream = new FileStream(this.mySavePath, FileMode.Create);
			fileStream.Write(this.myDownloader.bytes, 0, this.myDownloader.bytes.Length);
			fileStream.Close();
			// Continue is wired only after the file is written, so pressing it plays the saved
			// copy.
			this.mySuccessObject.transform.FindChild("Button_Continue").GetComponent<GUI_NBA_Continue_Button>().continueEvent += this.WatchVideo;
			this.myFailedObject.SetActive(false);
			this.mySuccessObject.SetActive(true);
			this.myLoadingObject.SetActive(false);
		}
		else
		{
			// Try Again is wired only on failure and starts a fresh download.
			this.myFailedObject.transform.FindChild("Button_TryAgain").GetComponent<GUI_NBA_Try_Again_Button>().tryAgainEvent += this.TryAgain;
			this.mySuccessObject.SetActive(false);
			this.myFailedObject.SetActive(true);
			this.myLoadingObject.SetActive(false);
		}
		// Clearing the field stops Update from reading progress from a disposed request.
		this.myDownloader.Dispose();
		this.myDownloader = null;
		yield break;
	}

	private void Update()
	{
		if (this.myDownloader != null)
		{
			// Clamping keeps the bar size between 0 and 1.
			this.myScrollBar.barSize = Mathf.Clamp(this.myDownloader.progress, 0f, 1f);
		}
	}

	private void ShowLoadingPopup()
	{
		// Resets the popup to the Loading panel so a retry does not still show the previous
		// outcome.
		this.myFailedObject.SetActive(false);
		this.mySuccessObject.SetActive(false);
		this.myLoadingObject.SetActive(true);
		PopUpStruct popUpStruct = new PopUpStruct();
		popUpStruct.myScreen = PopUpScreen.PUS_DOWNLOADING_VIDEO;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
	}

	private void TryAgain(string aVal)
	{
		// Detaching before retrying keeps repeated failures from stacking handlers, which would
		// start several downloads per click.
		this.myFailedObject.transform.FindChild("Button_TryAgain").GetComponent<GUI_NBA_Try_Again_Button>().tryAgainEvent -= this.TryAgain;
		this.ShowLoadingPopup();
		base.StartCoroutine(this.DownloadMovie());
	}

	private void WatchVideo(string aVal)
	{
		// Detaches first so that a later successful download attaches exactly one handler.
		this.mySuccessObject.transform.FindChild("Button_Continue").GetComponent<GUI_NBA_Continue_Button>().continueEvent -= this.WatchVideo;
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_DOWNLOADING_VIDEO);
		FileInfo fileInfo = new FileInfo(this.mySavePath);
		if (fileInfo.Exists)
		{
			Handheld.PlayFullScreenMovie(this.mySavePath, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
		}
	}

	private void ReceiveMessage(EventMessage aMessage)
	{
		if (aMessage.PMMessageType == PMMessageType.PM_GUI_HIDE_POP_UP && aMessage.UserData != null)
		{
			// UserData is unboxed as an int and read as a popup id. Only the downloading-video
			// popup causes the handlers to be detached.
			PopUpScreen popUpScreen = (PopUpScreen)((int)aMessage.UserData);
			if (popUpScreen == PopUpScreen.PUS_DOWNLOADING_VIDEO)
			{
				this.mySuccessObject.transform.FindChild("Button_Continue").GetComponent<GUI_NBA_Continue_Button>().continueEvent -= this.WatchVideo;
				this.myFailedObject.transform.FindChild("Button_TryAgain").GetComponent<GUI_NBA_Try_Again_Button>().tryAgainEvent -= this.TryAgain;
			}
		}
	}

	private GameObject myFailedObject;

	private GameObject mySuccessObject;

	private GameObject myLoadingObject;

	private GameObject myProgressObject;

	private UIScrollBar myScrollBar;

	/// <summary>
	/// Non-null only while a download is in progress.
	/// </summary>
	private WWW myDownloader;

	private string myVideoURL = string.Empty;

	/// <summary>
	/// Empty until SetVideoFileName runs.
	/// </summary>
	private string mySavePath = string.Empty;
}
