/*
 * Holds the state until the Postmaster delivers the chosen message type, then finishes. The
 * message's contents are ignored.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class VDGUI_WaitForMessage : FsmStateAction 
	{
		[Tooltip("Message to wait for.")]
		[RequiredField]
		public PMMessageType message;
		public VDGUI_WaitForMessage () {}

		public override void OnEnter()
		{
			Postmaster.GetInstance().AddSubsriber(ReceiveMessage, message);
		}

		public override void OnExit()
		{
			// Unsubscribing on exit stops a later message from finishing this action after the
			// state has been left.
			Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, message);
		}

		void ReceiveMessage(EventMessage aMessage)
		{
			Finish();
		}
	}
}
