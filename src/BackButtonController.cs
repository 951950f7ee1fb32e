/*
 * A back button that disables its collider and hides its children while the flow FSM is in
 * myStateToNotShow. A click sends the inherited transition event to that FSM.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackButtonController :  GUI_BaseItem
{
	public GUI_FlowFsm myFlow;
	public string myStateToNotShow;

	public List<GameObject> myChilds;

	private BoxCollider myBoxCollider;
	private void Awake()
	{
		myBoxCollider = GetComponent<BoxCollider>();
	}

	public override void Setup ()
	{
		if(RootSingleton.instance.GetPlayMakerFsm(myFlow).ActiveStateName == myStateToNotShow)
		{
			myBoxCollider.enabled = false;
			for(int i = 0; i < myChilds.Count; ++i)
				myChilds[i].SetActive(false);
		}
		else
		{
			myBoxCollider.enabled = true;
			for(int i = 0; i < myChilds.Count; ++i)
				myChilds[i].SetActive(true);
		}
	}

	private void OnClick()
	{
		RootSingleton.instance.GetPlayMakerFsm(myFlow).SendEvent(myFsmTransition.EventName);
	}
}
