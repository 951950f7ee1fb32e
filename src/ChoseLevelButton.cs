/*
 * Drives one court tile in the level-choice popup. On enable it loads the tile image from
 * Resources and locks the tile if the player's rank is below the court's unlock level from server
 * prefs; on disable it clears the texture. A click records the court's scene and music, then hides
 * the popup.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class ChoseLevelButton : MonoBehaviour 
{
	public int myCourtNum;
	public GameObject myLockedObject;
	public Renderer myLevelImage;
	public string myResourcePath;
	public UILabel myLeveLabel;

	private BoxCollider myBoxCollider;
	private bool myHasClicked;

	private void Awake()
	{
		myBoxCollider = GetComponent<BoxCollider>();	
	}

	private void OnEnable()
	{
		myLevelImage.material.mainTexture = Resources.Load(myResourcePath) as Texture;
		// A missing key gives 0, which a rank of 0 or more already meets.
		int levelNumber = NordeRen.ServerPrefs.GetInt("COURT_"   + myCourtNum + "_0_unlockLevel", 0);
		myLeveLabel.text = "Level " + levelNumber;


		myHasClicked = false;
		if(RootSingleton.instance.CurrentPlayer.GetRank() < levelNumber) 
		{
			myLockedObject.SetActive(true);
			// Disabling the collider stops clicks on a locked tile.
			myBoxCollider.enabled = false;
		}
		else
		{
			myBoxCollider.enabled = true;
			myLockedObject.SetActive(false);
		}
	}

	private void OnDisable()
	{
		myLevelImage.material.mainTexture = null;
	}

	private void OnClick()
	{
		// Allows one click per enable; OnEnable resets the flag.
		if(myHasClicked)
		{
			return;	
		}
		myHasClicked = true;
		// myCourtNum is 1-based, so court 1 reads myCourtData[0].
		RootSingleton.instance.CurrentSceneToLoad = RootSingleton.instance.myCourtData[myCourtNum - 1 ].mySceneName;
		FsmVariables.GlobalVariables.FindFsmString("CourtMusic").Value = RootSingleton.instance.myCourtData[myCourtNum - 1 ].myMusicName;

		Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_CHOSE_LEVEL);
	}
}
