/*
 * Lets animation events switch off this object and, optionally, a list of other objects. The
 * callbacks only set flags. Update acts on those flags only once the Animation component stops
 * playing, so the switch-off waits for the clip to end.
 */
using UnityEngine;
using System.Collections.Generic;

public class Animation_Deactivate : MonoBehaviour {
	bool mySetInactive;
	bool myDeactivateOtherObjects;
	
	
	public List<GameObject> myObjectsToDeactivate;
		
	public Animation_Deactivate()
	{
	}
	
	public void EndAnimationCallback()
	{
		mySetInactive = true;
		myDeactivateOtherObjects = true;	
	}

	public void DeactivateOtherObjectsOnly()
	{
		myDeactivateOtherObjects = true;			
	}

	void Update () {
		if (GetComponent<Animation>().isPlaying == false)
		{
			if (myDeactivateOtherObjects)
			{
				DeactivateObjects();				
			}
			
			if (mySetInactive)
			{
				mySetInactive = false;
				gameObject.SetActive(false);
			}
		}
	}

	void DeactivateObjects()
	{
		for(int i = 0; i < myObjectsToDeactivate.Count; i++)
		{
			myObjectsToDeactivate[i].SetActive(false);
		}
		myDeactivateOtherObjects = false;		
	}
}
