/*
 * Counts down mySeconds (shown whole on myLabel when set), then calls myCallback once. Cancel
 * stops a running countdown without the call.
 */
using System;
using UnityEngine;

public class CountDown : MonoBehaviour
{
	public Action myCallback;
	public float mySeconds = 3.0f;
	public UILabel myLabel;

	private float myTimeLeft;
	private bool myIsRunning = false;

	public void StartCountdown()
	{
		myTimeLeft = mySeconds;
		myIsRunning = true;
		ShowTime();
	}

	public void Cancel()
	{
		myIsRunning = false;
	}

	private void Update()
	{
		if (!myIsRunning)
		{
			return;
		}

		myTimeLeft -= Time.deltaTime;
		ShowTime();
		if (myTimeLeft <= 0.0f)
		{
			myIsRunning = false;
			if (myCallback != null)
			{
				myCallback();
			}
		}
	}

	private void ShowTime()
	{
		if (myLabel != null)
		{
			myLabel.text = Mathf.CeilToInt(Mathf.Max(myTimeLeft, 0.0f)).ToString();
		}
	}
}
