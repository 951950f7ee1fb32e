/*
 * Holds game-wide state in one lazily created object: the current player, level, match and court
 * list, manager references, flags, and a map from flow index to PlayMaker state machine. The map
 * is static and is built together with the instance, by either the instance getter or Create. It
 * also keeps a running total of play time in user preferences.
 */
using UnityEngine;
using System.Collections.Generic;
using VP_Player_Info;

/// <summary>
/// A singleton, containing global information.
/// </summary>
public class RootSingleton {
	
    private static Dictionary<GUI_FlowFsm, PlayMakerFSM> myFsm = null;
    private static RootSingleton myInstance = null;
    
    public RootSingleton()
    {
    }
    
    public static RootSingleton instance {
        get {
            if (myInstance == null) {
                myInstance = new RootSingleton();
                myFsm = new Dictionary<GUI_FlowFsm, PlayMakerFSM>(9);
            }

            return myInstance;
        }
    }
	
	/// <summary>
	/// Does the same lazy setup as the instance getter without returning it, so either one may run
	/// first.
	/// </summary>
	public static void Create()
	{
        if (myInstance == null) {
            myInstance = new RootSingleton();
            myFsm = new Dictionary<GUI_FlowFsm, PlayMakerFSM>(9);
        }
	}
	
	/// <summary>
	/// Needs the map to exist, so instance or Create must run first; setting an index that is
	/// already present replaces its state machine.
	/// </summary>
	public void SetPlayMakerFsm(GUI_FlowFsm aIndex, PlayMakerFSM aFSM)
	{
		myFsm[aIndex] = aFSM;
	}
	
	public PlayMakerFSM GetPlayMakerFsm(GUI_FlowFsm aIndex)
	{
		// An unregistered index gives null instead of throwing.
		if(!myFsm.ContainsKey(aIndex))
			return null;
		
        return myFsm[aIndex];
	}

	public List<CourtData> myCourtData {get;set;}
	
	public string CurrentFsmStateName {get;set;}
    
    public string CurrentSceneToLoad { get; set; }
	
	public LevelInfo CurrentLevelInfo {get;set;}
	
	public MatchInfo CurrentMatchInfo {get;set;}
	
	public Player CurrentPlayer {get;set;}
	
	private bool myStartedFromStartupScene = false;
	
    public bool myCheckDailySpinAfterIngame = false;
	
	public bool StartedFromStartupScene {
		get {
			return myStartedFromStartupScene;
		}
		set {
			myStartedFromStartupScene = value;	
		}
	}

    public bool myBenchmark { get; set; }
    private int prevTimeSinceStartup = 0;
    private int currentTimeSinceStartup = 0;
    /// <summary>
    /// Adds only the time since the previous call to the stored total, then returns it in seconds
    /// or whole minutes. Both markers start at 0, so the first call adds all time since startup:
    /// e.g. 125 s up and 600 stored gives 725 saved and 12 returned.
    /// </summary>
    public int GetTotalGamePlayTime(bool seconds = false)
    {
        prevTimeSinceStartup = currentTimeSinceStartup;
        currentTimeSinceStartup = (int)Time.realtimeSinceStartup;

        int timeDiff = currentTimeSinceStartup - prevTimeSinceStartup;

        int prevSeconds = NordeRen.UserPrefs.GetInt("Total_GamePlay_Time", 0);
        int newSeconds = prevSeconds + timeDiff;

        NordeRen.UserPrefs.SetInt("Total_GamePlay_Time", newSeconds);
        NordeRen.UserPrefs.Save();

        if (seconds)
        {
            return newSeconds;
        }
        else
        {
            return newSeconds / 60;
        }
    }

    public bool myIsIngameStopOnApplicationPause = false;

    public CourtData GetCourtFromSceneName(string aSceneName) {
        CourtData courtData = null;
        // Scans every court without stopping, so with duplicate scene names the last match wins;
        // no match returns null.
        for (int i = 0; i < myCourtData.Count; i++) {
            if (aSceneName == myCourtData[i].mySceneName) {
                courtData = myCourtData[i];
            }
        }
        return courtData;
    }

    public ScoreManager myScoreManager { get; set; }
    public TimerManager myTimerManager { get; set; }
    public PopUpManager myPopupManager { get; set; }
    public AchievementManager myAchievementManager { get; set; }
    public FacebookStateMachine myFacebookStateMachine { get; set; }
    public PlayCenterManager myPlayCenterManager { get; set; }
    public LotteryManager myLotteryManager { get; set; }
    public SendChallengesController mySendChallengesController { get; set; }

    public int myChallengeNotificationCount = 0;

    public bool myHasPOTW = false;

    public bool myFirstTimeInMap = true;
}
