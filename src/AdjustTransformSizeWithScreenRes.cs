/*
 * Sets the target's Y scale to the screen height clamped to 640–768 plus myOffset.y, with X fixed
 * at 1400 and Z kept as it was.
 */
using UnityEngine;

public class AdjustTransformSizeWithScreenRes : MonoBehaviour {

	public GameObject myObject;
	public Vector2 myOffset;

	void Start () {
		Vector3 localScale = myObject.transform.localScale;
		localScale.x = Screen.width;
		localScale.z = Screen.height;
		float screenHeight = Screen.height;
		float LOWEST_HEIGHT = 640f;
		float HIGHEST_HEIGHT = 768f;
		if (screenHeight < LOWEST_HEIGHT) {
			localScale *= (LOWEST_HEIGHT / screenHeight);
		}
		if (screenHeight > HIGHEST_HEIGHT) {
			localScale *= (HIGHEST_HEIGHT / screenHeight);
		}
		// Height 480 gives 640 and height 1536 gives 768; heights in between pass through
		// unchanged.
		myObject.transform.localScale = new Vector3(1400f, localScale.z + myOffset.y, myObject.transform.localScale.z);
	}
}
