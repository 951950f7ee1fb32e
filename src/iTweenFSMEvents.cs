/*
 * Sits on an object tweened by a VDGUI_iTweenFsmAction and receives iTween's start and complete
 * callbacks by name. Only calls carrying this component's itweenID count: start sends the action's
 * startEvent, completion sends finishEvent and finishes the action (not for a loop that must not
 * finish), then switches the object off if asked.
 */
using UnityEngine;
using HutongGames.PlayMaker.Actions;

public class iTweenFSMEvents : MonoBehaviour
{
	public static int itweenIDCount;
	public int itweenID;
	public VDGUI_iTweenFsmAction vd_itweenFSMAction;
	public bool donotfinish;
	public bool islooping;
	public bool disableWhenFinished;
	public bool useMasetScreenName;

	void OnTweenStart(int aniTweenID)
	{
		if (itweenID == aniTweenID)
		{
			vd_itweenFSMAction.Fsm.Event(vd_itweenFSMAction.startEvent);
		}
	}

	void OnTweenComplete(int aniTweenID)
	{
		if (itweenID != aniTweenID)
		{
			return;
		}
		if (!(islooping && donotfinish))
		{
			vd_itweenFSMAction.Fsm.Event(vd_itweenFSMAction.finishEvent);
			vd_itweenFSMAction.Finish();
		}
		if (disableWhenFinished)
		{
			gameObject.SetActive(false);
		}
	}
}
