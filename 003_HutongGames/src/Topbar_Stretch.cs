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
			Vector3 pos = myLeftPos.localPosition;
			Vector3 pos0 = myRightPos.localPosition;
			pos.x += myLeft.localScale.x;
			pos0.x -= myRight.localScale.x;
			float xDiff = pos0.x - pos.x;
			Vector3 aPosition = new Vector3(xDiff, transform.localScale.y, transform.localScale.z);
			transform.localScale = aPosition;
		}
	}
}
