/*
 * Marks a state as a transition back to the main screen and names the object it concerns;
 * VDGUI_iTweenMove with usePreviousStateGameObject tweens myObject of the previous state's action.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class GUI_TransitionToMain : FsmStateAction
	{
		public GameObject myObject;
	}
}
