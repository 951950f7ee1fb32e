/*
 * Runs queued social-network states one at a time from Unity's Update loop. Each state is entered,
 * its Update is polled until it returns true, and then it is exited and removed. AddState inserts
 * at the front while Update takes from the end, so states run in the order they were added. On a
 * launch where the FirstTime preference is already false, Start queues the init state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookStateMachine : MonoBehaviour
{
	FacebookState myActiveState;
	List<FacebookState> myStates = new List<FacebookState>();

	public static bool myCheckOnApplicationPause = false;
	
	void Awake()
	{
		if(RootSingleton.instance.myFacebookStateMachine == null)
			RootSingleton.instance.myFacebookStateMachine = this;
	}
	
	void Start()
	{
		if(!NordeRen.UserPrefs.GetBool("FirstTime", true))
		{
			FB_InitState initState = new FB_InitState();
			RootSingleton.instance.myFacebookStateMachine.AddState(initState);
		}
	}
	
	public void AddState(FacebookState aState, bool force = false)
	{
		// force skips the one-per-type check, so a second state of a type already queued can be
		// added.
		if(force)
		{
			myStates.Insert(0, aState);
		}
		else if(!myStates.Exists(x => x.GetType() == aState.GetType()))
		{
			myStates.Insert(0, aState);
			CustomUtility.Log("FacebookStateMachine AddState addind State: " + aState.GetType().ToString());
		}
		else
		{
			CustomUtility.Log("FacebookStateMachine AddState already added: " + aState.GetType().ToString());
		}
		
	}
	
	void Update()
	{
		if(myStates.Count > 0)
		{
			if(myActiveState == null)
			{
				myActiveState = myStates[myStates.Count - 1];
				myActiveState.OnEnter();
			}
			bool isFinished = myActiveState.Update();
			if(isFinished)
			{
				myActiveState.OnExit();
				myActiveState = null;
				myStates.RemoveAt(myStates.Count - 1);
			}
		}
	}
}
