/*
 * On entry, charges the match entry fee to the current player, or credits the same amount back
 * when myWithdrawEntryFee is false, then finishes.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class VDGUI_WithdrawEntryFee : FsmStateAction
	{
		public bool myWithdrawEntryFee = true;
		public VDGUI_WithdrawEntryFee() { }

		public override void OnEnter()
		{
			if (myWithdrawEntryFee)
				RootSingleton.instance.CurrentPlayer.RequestCoinTransaction(MatchData.myEntryFee);
			else
				RootSingleton.instance.CurrentPlayer.AddCoins(MatchData.myEntryFee, false);

			Finish();
		}
	}
}
