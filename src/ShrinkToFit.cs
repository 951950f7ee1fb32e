/*
 * Turns on the label's vDShrinkToFit flag once, in Awake.
 */
using UnityEngine;

public class ShrinkToFit : MonoBehaviour {
	public UILabel myLabel;

	void Awake () {
		myLabel.vDShrinkToFit = true;
	}
}
