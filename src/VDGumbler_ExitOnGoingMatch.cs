/*
 * Picks the exit description text by Gumbler state and, only in a Gumbler game, posts a
 * leave-match message on click.
 */
using UnityEngine;

public class VDGumbler_ExitOnGoingMatch : MonoBehaviour {

	public UILabel myDesctiptionLabel;

	void OnEnable() {
		if (Gumbler.isGumblerGame())
			myDesctiptionLabel.text = Language.Get("GUMBLER_AUTOLOSS_EXIT_MATCH_DESC");
		else
			myDesctiptionLabel.text = Language.Get("POPUP_EXITFROMINGAME_DESC");
	}

	void OnClick() {
		if (Gumbler.isGumblerGame())
			Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUMBLER_DID_LEAVE_MATCH);
	}
}
