/*
 * Detects a long app suspension during a match. Check records the time when play begins. When the
 * app resumes after at least myTimeLimit seconds in a match, it asks the root singleton to check
 * the daily spin and leaves the ingame state. Gumbler games skip this check.
 */
using UnityEngine;

public class IngameSuspendCheck : MonoBehaviour
{
	public bool myIsIngame;
	private int myTimeStamp;
	private int myTimeLimit = 120; // Seconds

	void OnApplicationPause(bool isPause)
	{
		if (Gumbler.isGumblerGame ())
			return;

		if (isPause == false) {
			if (myIsIngame == true) {
				int curStamp = CustomUtility.GetTimeStamp ();
				// E.g. a start stamp of 1000 and a resume at 1120 gives 120, which triggers; 1119
				// would not.
				if (curStamp - myTimeStamp >= myTimeLimit) {
					RootSingleton.instance.myCheckDailySpinAfterIngame = true;
					myIsIngame = false;
					Debug.Log ("DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("NO MORE DANGER WILL ROBINSON!!!!!!!");
					Debug.Log ("NO MORE DANGER WILL ROBINSON!!!!!!!");
				}
			}
		}
	}
	
	public void Check(bool anIsIngame)
	{
		myIsIngame = anIsIngame;
		// Leaving a match keeps the old stamp, but the false flag stops the resume check.
		if(anIsIngame == true)
		{
			myTimeStamp = CustomUtility.GetTimeStamp();
		}
	}
}
