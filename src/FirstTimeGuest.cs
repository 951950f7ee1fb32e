/*
 * Handles a guest-start click: clears the FirstTime preference and saves it, posts PM_FSSCREEN and
 * adds an FB_InitState to myFacebookStateMachine, then ignores further clicks until a two-second
 * cooldown counted down in Update ends.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FirstTimeGuest : MonoBehaviour {
	private bool myOnCooldown;
	private float myTimer;
	private float myCooldownTime = 2f;

	void OnClick () {
		if (!myOnCooldown)
		{
			myOnCooldown = true;
			myTimer = myCooldownTime;
			NordeRen.UserPrefs.SetBool("FirstTime", false);
			NordeRen.UserPrefs.Save();
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_FSSCREEN);
			FB_InitState initState = new FB_InitState();
			RootSingleton.instance.myFacebookStateMachine.AddState(initState, false);
			return;
		}
	}

	void Update () {
		if (myOnCooldown)
		{
			myTimer -= Time.deltaTime;
			if (myTimer <= 0f)
			{
				myOnCooldown = false;
				myTimer = myCooldownTime;
			}
		}
	}
}
