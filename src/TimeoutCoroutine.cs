/*
 * Runs a coroutine from OnCurrentFunction as a Task and restarts it when a timeout runs out,
 * allowing two retries before giving up. The class is not a MonoBehaviour, so its owner must call
 * Update each frame or no timeout ever fires. Each attempt's limit is read from server prefs under
 * three keys; ChangeToSendTimeout swaps them for the send variants and must come before Start,
 * because Reinit reads the first key.
 */
using UnityEngine;
using System.Collections;


# region timeout coroutine but now with delegates

public class TimeoutCoroutine 
{
	public delegate IEnumerator CurrentFunction();
	public CurrentFunction OnCurrentFunction = null;
	
	public delegate bool TimeoutRetry();
	/// <summary>
	/// Returning true tells Retry that the callback handled the retry itself, so no new task is
	/// created.
	/// </summary>
	public TimeoutRetry onTimeoutRetry = null;
	
	public delegate void TimeoutFail();
	public TimeoutFail onTimeoutFail = null;
	
	public delegate void TaskFinished(bool manual);

	public TaskFinished onTaskFinished = null;
	
	//Inits
	float myTimeOutTime = 5.0f;
	string myTimeout1Key = "TIMEOUT_TRY_1";
	string myTimeout2Key = "TIMEOUT_TRY_2";
	string myTimeout3Key = "TIMEOUT_TRY_3";
	
	// Task
	Task myTask;

	// Timeout counter
	bool myTimeOutActive;
	float myTimeOutTimer;
	int myTryCount;
	
	private void RaiseTaskFinished(bool manual)
	{
		if(onTaskFinished != null)
		{
			onTaskFinished(manual);
		}
		
	}
	
	public void ChangeToSendTimeout()
	{
		myTimeout1Key = "SEND_TIMEOUT_TRY_1";
		myTimeout2Key = "SEND_TIMEOUT_TRY_2";
		myTimeout3Key = "SEND_TIMEOUT_TRY_3";
	}
	
	public void Reinit()
	{
		myTimeOutActive = false;
		myTimeOutTimer = 0.0f;
		myTimeOutTime = NordeRen.ServerPrefs.GetFloat(myTimeout1Key,0.0f);
		myTryCount = 0;

	}
	
	public void Update()
	{
		if(myTimeOutActive)
		{
			myTimeOutTimer += Time.deltaTime;
			// Trace: try count 0 loads the second key and retries, 1 loads the third and retries,
			// 2 fails, so there are three attempts in all.
			if(myTimeOutTimer >= myTimeOutTime)
			{
				TimeoutTryAgain();
			}
		}
	}
	
	public void Start()
	{	
		if(OnCurrentFunction != null)
		{	
			Reinit();
            StartTimeOutTimer();
            myTask = new Task(OnCurrentFunction(),true);	
			myTask.Finished += RaiseTaskFinished;			
		}
		else
		{
			CustomUtility.Log("TimeoutCoroutine: Fail To starts task");	
		}
	}
	
	public void Stop()
	{
		StopTimeOutTimer();	
		
		if(myTask != null)
		{
			myTask.Stop();
		}
	}
	
    public void StartTimeOutTimer()
    {	
		myTimeOutActive = true;
        myTimeOutTimer = 0.0f;
	}
	
	public void StopTimeOutTimer()
	{
		myTimeOutActive = false;
        myTimeOutTimer = 0.0f;
	}
	
	private void TimeoutTryAgain()
	{
		if(myTryCount==0)
		{
			CustomUtility.Log("TimeoutTryAgain - New try 2");
			myTimeOutTime = NordeRen.ServerPrefs.GetFloat(myTimeout2Key,0.0f);
			Retry();
		}
		else if(myTryCount == 1)
		{
			CustomUtility.Log("TimeoutTryAgain - New try 3");
			myTimeOutTime = NordeRen.ServerPrefs.GetFloat(myTimeout3Key,0.0f);
			Retry();
		}
		else
		{
			Fail();
		}

		myTryCount++;
	}
	
	private void Fail()
	{		
		CustomUtility.Log("TimeoutTryAgain - Fail");
		StopTimeOutTimer();	
		myTask.Stop();
		
		if(onTimeoutFail != null)
			onTimeoutFail();
	}

	private void Retry()
	{		
        StartTimeOutTimer();	
		// The old task is stopped before any new one is made, so only one attempt runs at a time.
		myTask.Stop();
		bool handled = false;

		if (onTimeoutRetry != null)
			handled = onTimeoutRetry();
		
		if(!handled)
		{
			if (OnCurrentFunction != null)
			{
				myTask = new Task(OnCurrentFunction(),true);
				myTask.Finished += RaiseTaskFinished;
			}
			else
			{
				// Without a function to rerun, the retry turns into a failure.
				Fail();
			}
		}
	}
}
#endregion
