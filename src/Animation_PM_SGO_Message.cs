/*
 * Turns animation events into Postmaster shared-GUI activate or deactivate messages, passing the
 * event's SharedGUIObject to subscribers as user data.
 */
using UnityEngine;

public class Animation_PM_SGO_Message : MonoBehaviour {

    public Animation_PM_SGO_Message()
	{
	}

    void OnEventActivate(SharedGUIObject aSharedGUIObject)
	{
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHARED_ACTIVATE, aSharedGUIObject);
    }

    void OnEventDeactivate(SharedGUIObject aSharedGUIObject)
    {
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHARED_DEACTIVATE, aSharedGUIObject);
    }
}
