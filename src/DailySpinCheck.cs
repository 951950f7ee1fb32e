/*
 * Decides whether the once-a-day free spin is due by comparing the current timestamp with the one
 * saved in UserPrefs under "DailySpinTimeStamp". When at least CustomUtility.DAY has passed, it
 * stores the new timestamp, sets the lottery manager's flags, saves, requests spins from the
 * server, posts a notifications update and sends the main PlayMaker FSM to the spinner.
 * CheckDailySpin does this on start and reports whether it fired. onApplicationPauseEvent repeats
 * it under extra conditions.
 */
using UnityEngine;

using NordeRen;
 
public class DailySpinCheck : MonoBehaviour
{
	public GameObject mySpinner;

    private int myTimeStamp;

    private void Awake()
    {
        AdsController.onApplicationPauseEvent += onApplicationPauseEvent;
    }

    private void OnDestroy()
    {
        AdsController.onApplicationPauseEvent -= onApplicationPauseEvent;
    }
	
	public bool CheckDailySpin()
	{
        // In a Gumbler game no daily spin is ever offered, and the saved timestamp is left
        // untouched.
        if (Gumbler.isGumblerGame())
        {
            return false;
        }

        int timeStamp = CustomUtility.GetTimeStamp();

        // With no saved value the stored time is 0. Example: saved 1000, now 1000 + DAY gives a
        // gap of exactly DAY, so the spin fires; one second earlier it does not.
        if (timeStamp - UserPrefs.GetInt("DailySpinTimeStamp", 0) >= CustomUtility.DAY)
        {
            // The timestamp is written and saved before anything else, so a second call in the
            // same period finds a gap below DAY and returns false.
            UserPrefs.SetInt("DailySpinTimeStamp", timeStamp);
            RootSingleton.instance.myLotteryManager.CheckCollectedDailySpin = true;
            RootSingleton.instance.myLotteryManager.HasShownDailySpin = true;
            UserPrefs.Save();
            
            RootSingleton.instance.myLotteryManager.GetSpinsFromServerCoroutine(1, false, false);
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_UPDATE_NOTIFICATIONS);
            // The start path uses "GlobalToSpinnerFromStart"; the pause path below uses
            // "GlobalToSpinner".
            RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("GlobalToSpinnerFromStart");
            return true;
        }
        return false;
	}

    private void onApplicationPauseEvent()
    {
        if (Gumbler.isGumblerGame())
        {
            return;
        }

        CustomUtility.Log("Daily Spin On Application pause works");

        // Runs only when the game is not stopped in-game on pause, FacebookStateMachine allows the
        // pause check, and the "StartIntroLevel" flag is not set.
        if (!RootSingleton.instance.myIsIngameStopOnApplicationPause && FacebookStateMachine.myCheckOnApplicationPause && !UserPrefs.GetBool("StartIntroLevel", false))
        {
            int timestamp = CustomUtility.GetTimeStamp();

            if (timestamp - UserPrefs.GetInt("DailySpinTimeStamp", 0) >= CustomUtility.DAY)
            {
                UserPrefs.SetInt("DailySpinTimeStamp", timestamp);                              //sets the time period to be another 24h
                RootSingleton.instance.myLotteryManager.CheckCollectedDailySpin = true;
                RootSingleton.instance.myLotteryManager.HasShownDailySpin = true;
                UserPrefs.Save();

                RootSingleton.instance.myLotteryManager.GetSpinsFromServerCoroutine(1, false, false);
                Postmaster.GetInstance().SendMessage(PMMessageType.PM_UPDATE_NOTIFICATIONS);

                // The FSM event is skipped when the spinner is already showing, but the timestamp
                // and flags are still updated.
                if (!mySpinner.activeSelf)
                {
                    RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("GlobalToSpinner");
                }
            }
        }
    }
}
