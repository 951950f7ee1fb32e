/*
 * On the first LateUpdate only, sets X scale to the gap between two edge markers less both end
 * pieces' X scale.
 */
using UnityEngine;

public class Topbar_Stretch : MonoBehaviour {
	public Transform myLeftPos;
	public Transform myRightPos;
	public Transform myLeft;
	public Transform myRight;
	private bool runOnce = true;

	void LateUpdate () {
		if (runOnce) {
			runOnce = false;
			Vector3 leftEdge = myLeftPos.localPosition;
			Vector3 rightEdge = myRightPos.localPosition;
			leftEdge.x += myLeft.localScale.x;
			rightEdge.x -= myRight.localScale.x;
			// Edges at -500 and 500 with end pieces of X scale 40 give 460 - (-460) = 920.
			float xDiff = rightEdge.x - leftEdge.x;
			transform.localScale = new Vector3(xDiff, transform.localScale.y, transform.localScale.z);
		}
	}
}
