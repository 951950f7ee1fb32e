/*
 * Each release of D adds one to the stored progress of the current court and level type, capped at
 * the server maximum, which defaults to 0. Reaching it marks the level complete, unlocks the next
 * level type or court, and toggles myObj off and on.
 */
using UnityEngine;
using NordeRen;

public class AddProgress : MonoBehaviour {

	public GameObject myObj;
	private int myType;
	private string myKey;

	private int court = 1;

	void Awake () 
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.D))
		{
			if(court < 5)
			{
				myKey = "COURT_" + court + "_" + myType;
				int progress = UserPrefs.GetInt(myKey + "_progress", 0);
				int max = ServerPrefs.GetInt(myKey + "_max", 0);
				progress++;
				UserPrefs.SetInt(myKey+"_progress", progress);

				if(progress >= max)
				{
					progress = max;
					UserPrefs.SetInt(myKey+"_progress", progress);
					UserPrefs.SetInt(myKey+"_completed", 1);
					
					// Types cycle through 0, 1 and 2; after type 2 on court 4, court becomes 5,
					// nothing is unlocked, and later presses do nothing.
					myType++;
					if(myType > 2)
					{
						myType = 0;
						court++;
						if(court > 4)
							return;
					}
					
					myKey = "COURT_" + court + "_" + myType;
					UserPrefs.SetInt(myKey + "_locked", 0);
					
					myObj.SetActive(false);
					myObj.SetActive (true);
				}
			}
		}
	}
}
