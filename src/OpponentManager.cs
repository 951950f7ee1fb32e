/*
 * Plays the opponent's recorded match against the player. Reset takes one of the score timelines
 * (running score as text → game time) that the opponent's save carries under "MatchScoreList";
 * each frame the opponent's score (CurrentMatchInfo.myOpponentScore) becomes the highest
 * recorded score reached by the ScoreManager's game time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OpponentManager : MonoBehaviour
{
	public ScoreManager myScoreManager;

	private Dictionary<string, object> myTimeline;

	public void Reset()
	{
		MatchInfo matchInfo = RootSingleton.instance.CurrentMatchInfo;
		matchInfo.myOpponentScore = 0;
		myTimeline = null;

		object timelines;
		if (matchInfo.myOpponentData != null && matchInfo.myOpponentData.TryGetValue("MatchScoreList", out timelines))
		{
			List<object> list = timelines as List<object>;
			if (list != null && list.Count > 0)
			{
				myTimeline = list[UnityEngine.Random.Range(0, list.Count)] as Dictionary<string, object>;
			}
		}
	}

	void Update()
	{
		if (myTimeline == null)
		{
			return;
		}

		int score = 0;
		foreach (KeyValuePair<string, object> entry in myTimeline)
		{
			if (Convert.ToSingle(entry.Value) <= myScoreManager.myGameTimeElapsed)
			{
				score = Math.Max(score, int.Parse(entry.Key));
			}
		}
		RootSingleton.instance.CurrentMatchInfo.myOpponentScore = score;
	}
}
