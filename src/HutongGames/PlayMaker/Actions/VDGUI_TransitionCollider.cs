/*
 * Keeps a box collider enabled only while this state is active: it is switched on at entry and off
 * when the state exits, even though the action finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class VDGUI_TransitionCollider : FsmStateAction
	{
		public BoxCollider myCollider;
		public VDGUI_TransitionCollider() { }

		public override void OnEnter()
		{
			myCollider.enabled = true;

			Finish();
		}

		public override void OnExit()
		{
			myCollider.enabled = false;
		}
	}
}
