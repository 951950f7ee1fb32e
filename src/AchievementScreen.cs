/*
 * Builds the achievement list once and refreshes it each time the screen is shown. The first
 * enable creates one prefab per achievement under the grid parent and lays them out. Every enable
 * then fills entry i from achievement i, marked earned when its Google Play ID is in the earned
 * set. Every disable unloads the entries' badge textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SeldeVik;

public class AchievementScreen : MonoBehaviour
{
	public GameObject myPrefab;
	public Transform myGridParent;
	public UIGrid myGrid;
	public Camera myCamera;

	private List<AchievementPrefab> myAchis = new List<AchievementPrefab>();
	private Vector3 myAchiScale = new Vector3(1f, 1f, 1f);

	private void Init()
	{
		int anAchievementCount = RootSingleton.instance.myAchievementManager.GetAchievementCount();
		for(int i = 0; i < anAchievementCount; ++i)
		{
			GameObject aNewItem = GameObject.Instantiate(myPrefab);
			aNewItem.transform.parent = myGridParent;
			aNewItem.transform.localScale = myAchiScale;
			aNewItem.transform.localPosition = Vector3.zero;

			AchievementPrefab anAchievementPrefab = aNewItem.GetComponent<AchievementPrefab>();
			anAchievementPrefab.SetCamera(myCamera);
			myAchis.Add(aNewItem.GetComponent<AchievementPrefab>());
		}

		myGrid.Reposition();
	}

	private void OnEnable()
	{
		// Entries are created only on the first enable and later matched to achievements by index,
		// so myAchis must hold at least as many entries as myAchievements.
		if(myAchis.Count == 0)
		{
			Init();
		}

		AchievementManager aManager = RootSingleton.instance.myAchievementManager;

		for(int i = 0; i < aManager.myAchievements.Count; ++i)
		{
            bool aHasAchievementBeenCompleted = aManager.myEarnedAchievements.Contains(aManager.myAchievements[i].myGooglePlayID);
			myAchis[i].Setup(aManager.myAchievements[i].myName, aManager.myAchievements[i].myDescr, aManager.myAchievements[i].myImage, aHasAchievementBeenCompleted);
		}

		BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.Achievements);
	}
	
	void OnDisable()
	{
		AchievementManager aManager = RootSingleton.instance.myAchievementManager;

		for(int i = 0; i < aManager.myAchievements.Count; ++i)
		{
			myAchis[i].Unload();
		}
	}
}
