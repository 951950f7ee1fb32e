/*
 * Runs a coroutine for code that is not a MonoBehaviour (states, pictures, timers), on a hidden
 * host object of its own that outlives scene loads and is made again if it was destroyed. A task
 * started in its constructor or by Start takes its first step on the next frame, so a caller can
 * subscribe to Finished right after creating it. Finished is raised once per run from the frame
 * loop: with false when the routine ran to its end (or threw, which is logged), with true when
 * Stop ended it. Nested enumerators yielded by the routine run inside the task; other yielded
 * values (null, WaitForSeconds, WWW, ...) are waited on by the frame loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Task
{
	public delegate void FinishedHandler(bool manual);

	public event FinishedHandler Finished;

	private static TaskHost myHost;

	private IEnumerator myRoutine;
	private Coroutine myCoroutine;
	private bool myRunning;
	private int myRun;

	public Task(IEnumerator aRoutine, bool anAutoStart = true)
	{
		myRoutine = aRoutine;
		if (anAutoStart)
		{
			Start();
		}
	}

	/// <summary>
	/// True from Start until the routine ends or is stopped.
	/// </summary>
	public bool Running
	{
		get { return myRunning; }
	}

	public void Start()
	{
		if (myRunning)
		{
			return;
		}
		myRunning = true;
		myRun++;
		myCoroutine = GetHost().StartCoroutine(Run(myRun));
	}

	/// <summary>
	/// Ends a running task at once; Finished(true) follows on the next frame.
	/// </summary>
	public void Stop()
	{
		if (!myRunning)
		{
			return;
		}
		myRunning = false;
		myRun++;
		TaskHost host = GetHost();
		host.StopCoroutine(myCoroutine);
		myCoroutine = null;
		host.StartCoroutine(RaiseFinishedNextFrame(true));
	}

	private static TaskHost GetHost()
	{
		if (myHost == null)
		{
			GameObject hostObject = new GameObject("TaskHost");
			UnityEngine.Object.DontDestroyOnLoad(hostObject);
			myHost = hostObject.AddComponent<TaskHost>();
		}
		return myHost;
	}

	private IEnumerator Run(int aRun)
	{
		// The routine's first step waits for the frame loop.
		yield return null;

		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		stack.Push(myRoutine);
		while (stack.Count > 0)
		{
			if (aRun != myRun)
			{
				yield break;
			}
			IEnumerator top = stack.Peek();
			bool hasMore;
			object current = null;
			try
			{
				hasMore = top.MoveNext();
				if (hasMore)
				{
					current = top.Current;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				break;
			}
			// The routine may have stopped its own task during that step.
			if (aRun != myRun)
			{
				yield break;
			}
			if (!hasMore)
			{
				stack.Pop();
				continue;
			}
			IEnumerator nested = current as IEnumerator;
			if (nested != null)
			{
				stack.Push(nested);
				continue;
			}
			yield return current;
		}

		myRunning = false;
		myCoroutine = null;
		RaiseFinished(false);
	}

	private IEnumerator RaiseFinishedNextFrame(bool aManual)
	{
		yield return null;
		RaiseFinished(aManual);
	}

	private void RaiseFinished(bool aManual)
	{
		FinishedHandler handler = Finished;
		if (handler != null)
		{
			handler(aManual);
		}
	}

	/// <summary>
	/// The hidden object the tasks' coroutines run on.
	/// </summary>
	private class TaskHost : MonoBehaviour
	{
	}
}
