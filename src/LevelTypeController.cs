/*
 * Hides the assigned object on Awake when the level is a friend challenge.
 */
using UnityEngine;

public class LevelTypeController : MonoBehaviour {

	public GameObject myDeactivateOnChallenge;

	void Awake () {
		if(MatchData.myCurrentLevelType == LevelType.LT_CHALLENGE_FRIEND)
		{
			myDeactivateOnChallenge.SetActive(false);
		}
	}
	
	
}
