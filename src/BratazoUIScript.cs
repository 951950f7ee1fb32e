/*
 * Configures the shared BratazoEngine from inspector fields and starts it, keeps one copy of this
 * component alive across scene loads, drives the engine each frame, and restarts the engine's
 * local server when the app regains focus after losing it. Awake enforces the single copy, Start
 * hands over the settings, and the focus handler tracks a lost focus in isScreenLocked.
 */
using UnityEngine;

using SeldeVik;

public class BratazoUIScript : MonoBehaviour {
  public string BratazoAppId;
  public string BratazoServer;
  public bool LandscapeLeft;
  public bool LandscapeRight;
  public bool Portrait;
  public bool PortraitUpsideDown;
  public bool EnableAutoTest;

  /// <summary>
  /// Set by the first instance to run Awake; later copies find it set and destroy themselves.
  /// </summary>
  public static BratazoUIScript instance;
  SeldeVik.BratazoEngine ksdk;

  /// <summary>
  /// True from a focus loss until the next focus gain, and read to decide whether the local server
  /// is restarted.
  /// </summary>
  bool isScreenLocked;
  private bool isPaused;

  public bool isPersistent = true;

  void Start () {
    SeldeVik.Logger.isDebugBuild = UnityEngine.Debug.isDebugBuild;
    Application.stackTraceLogType = StackTraceLogType.None;
    Debug.Log("KarmaUIScript.Start " + GetInstanceID() + " isDebugBuild " + Debug.isDebugBuild);
    ksdk = SeldeVik.BratazoEngine.instance;
    // The settings are copied before ksdk.Start(this), so they are already on the engine when it
    // starts.
    ksdk.BratazoAppId = BratazoAppId;
    ksdk.BratazoServer = BratazoServer;
    ksdk.LandscapeLeft = LandscapeLeft;
    ksdk.LandscapeRight = LandscapeRight;
    ksdk.Portrait = Portrait;
    ksdk.PortraitUpsideDown = PortraitUpsideDown;
    if(EnableAutoTest) {
      gameObject.AddComponent<AutoTest>();
    }
    ksdk.Start(this);
  }

	// This function runs before the Start() method
	public virtual void Awake() {
		if(Debug.isDebugBuild) {
			Debug.Log("KarmaUIScript.Awake " + GetInstanceID());
		}
		if(!instance) { // Don't already have an instance of this class
			if(Debug.isDebugBuild) { Debug.Log("KarmaUIScript.Awake " + GetInstanceID() + " Creating new instance"); }

			// Save reference of this first created instance
			instance = this;

			DontDestroyOnLoad(gameObject);

		} else {  // There is already an instance of this class
			if(Debug.isDebugBuild) { Debug.Log("KarmaUIScript.Awake " + GetInstanceID() + " An instance exists: " + instance.GetInstanceID()); }

			// Destroy the new instance immediately
			DestroyImmediate (gameObject);
		}
	}

  void Update () {
    ksdk.Update();
  }

  void OnApplicationFocus(bool focusStatus) {
    if(SeldeVik.BratazoEngine.instance.localServer == null) {
      return;
    }
    string s = SeldeVik.BratazoEngine.instance.localServer.status();
    string msg = "OnApplicationFocus. focusStatus=" + focusStatus + " isScreenLocked=" + isScreenLocked;
    msg += " " + s;
    SeldeVik.Logger.debug(msg);
    if(focusStatus == true) {
      // Restart happens only on a gain that follows a loss: false sets the flag, true then
      // restarts and clears it, and a second true in a row does nothing.
      if(isScreenLocked) {
        SeldeVik.BratazoEngine.instance.localServer.restart();
      }
        isScreenLocked = false;
    }
    else {
      isScreenLocked = true;
    }
  }

  void OnApplicationPause(bool pauseStatus) {
    if(SeldeVik.BratazoEngine.instance.localServer == null) {
      return;
    }
    string s = SeldeVik.BratazoEngine.instance.localServer.status();
    string msg = "OnApplicationPause. pauseStatus=" + pauseStatus;
  }

}
