/*
 * Sets up the welcome screen: it chooses between the logged-in and not-logged-in Facebook views,
 * and during the intro level disables the bottom buttons and shows the tutorial finger. OnEnable
 * arms a one-shot check that LateUpdate runs; ReceiveMessage shows the logged-in view on
 * PM_FACEBOOK_LOGGED_IN and re-arms the check after preferences load outside the intro.
 */
using UnityEngine;
using System.Collections.Generic;

public class WelcomeScreen : MonoBehaviour {
	public List<BoxCollider> myBottomButton;
	public GameObject myTutorialFingerRoot;
	public GameObject myLoggedInFB;
	public GameObject myNotLoggedInFB;
	private bool runOnce;
	private bool myIsLoggedIn;

	void Start () {
		// A session already valid at start shows the logged-in view at once, before the first
		// LateUpdate check.
		if (Prime31.FacebookCombo.isSessionValid()) {
			myIsLoggedIn = true;
			myLoggedInFB.SetActive(true);
			myNotLoggedInFB.SetActive(false);
		}
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
	}

	void OnDestroy () {
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_FACEBOOK_LOGGED_IN);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_LOAD_USERPREFS);
	}

	void OnEnable () {
		runOnce = true;
		myTutorialFingerRoot.SetActive(false);
		if (NordeRen.UserPrefs.GetBool("StartIntroLevel", false)) {
			// Disarming the check keeps the logged-in view forced on during the intro, even
			// without a login.
			runOnce = false;
			for (int i = 0; i < myBottomButton.Count; i++) {
				myBottomButton[i].enabled = false;
			}
			myTutorialFingerRoot.SetActive(true);
			myLoggedInFB.SetActive(true);
			myNotLoggedInFB.SetActive(false);
		} else {
			for (int i = 0; i < myBottomButton.Count; i++) {
				myBottomButton[i].enabled = true;
			}
		}
		SeldeVik.BratazoScreenTracker.SetLastScreen(SeldeVik.BratazoScreenTracker.TrackScreen.Welcome);
	}

	void LateUpdate () {
		if (runOnce) {
			FBCheck();
			runOnce = false;
			if (myIsLoggedIn) {
				myLoggedInFB.SetActive(true);
				myNotLoggedInFB.SetActive(false);
			} else {
				myLoggedInFB.SetActive(false);
				myNotLoggedInFB.SetActive(true);
			}
		}
	}

	void FBCheck () {
		// A player with a Facebook ID counts as logged in even without a valid session.
		if (RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID || Prime31.FacebookCombo.isSessionValid()) {
			myIsLoggedIn = true;
		} else {
			myIsLoggedIn = false;
		}
	}

	void ReceiveMessage (EventMessage msg) {
		if (msg.PMMessageType == PMMessageType.PM_FACEBOOK_LOGGED_IN) {
			myIsLoggedIn = true;
			myLoggedInFB.SetActive(true);
			myNotLoggedInFB.SetActive(false);
		} else {
			if (msg.PMMessageType == PMMessageType.PM_LOAD_USERPREFS && !NordeRen.UserPrefs.GetBool("StartIntroLevel", false)) {
				runOnce = true;
			}
			return;
		}
	}
}
