/*
 * Activates or deactivates entries of myGameObjects on the two shared GUI messages, whose UserData
 * carries the list index.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedGUIController : MonoBehaviour {
	public List<AD_Base> myGameObjects;

	/// <summary>
	/// Subscriptions span Awake to OnDestroy, so messages arrive even while this object is
	/// disabled.
	/// </summary>
	void Awake () {
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_SHARED_ACTIVATE);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_SHARED_DEACTIVATE);
	}

	void OnDestroy () {
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_SHARED_ACTIVATE);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_SHARED_DEACTIVATE);
	}

	void ReceiveMessage (EventMessage aMessage) {

		if (aMessage.PMMessageType == PMMessageType.PM_GUI_SHARED_ACTIVATE) {
			// UserData must box an int within the list's range, or the cast or the indexer throws;
			// an entry already in the requested state is left alone.
			int index = (int)aMessage.UserData;
			if (!myGameObjects[index].myIsActive) {
				myGameObjects[index].Activate();
			}
		} else {
			if (aMessage.PMMessageType == PMMessageType.PM_GUI_SHARED_DEACTIVATE) {
				int index = (int)aMessage.UserData;
				if (myGameObjects[index].myIsActive) {
					myGameObjects[(int)aMessage.UserData].Deactivate();
				}
				return;
			}
		}
	}
}
