/*
 * Spins this object about Y at myNormalSpeed plus a drag bonus that decays by myDecreaseSpeed per
 * second and is capped at myMaxAdditionalSpeed. Dragging across it picks direction 1 for leftward
 * and -1 for rightward moves and grows the bonus; pressing on it halts the spin until the button
 * is released.
 */
using UnityEngine;

public class rotateme : MonoBehaviour {
	public float myNormalSpeed;
	private float myAdditionalSpeed;
	public float myDecreaseSpeed;
	private float myDirection = 1f;
	public Camera myGUICamera;
	public float myMaxAdditionalSpeed;
	private float myPreviousDirection = 1f;
	public float myMovementMultiplier;

	void Start () {
		myDirection = 1f;
		myPreviousDirection = myDirection;
	}

	void OnEnable () {
		myDirection = 1f;
		myPreviousDirection = myDirection;
	}

	void Update () {
		myAdditionalSpeed -= myDecreaseSpeed * Time.deltaTime;
		if (myAdditionalSpeed < 0f) {
			myAdditionalSpeed = 0f;
		}
		transform.Rotate(0f, myDirection * Time.deltaTime * (myNormalSpeed + myAdditionalSpeed), 0f);
		if (Input.GetMouseButtonUp(0) && myDirection == 0f) {
			myDirection = myPreviousDirection;
		}
		// The cap comes after the rotation, so a bonus pushed past it in OnGUI drives one frame
		// before being cut.
		if (myAdditionalSpeed > myMaxAdditionalSpeed) {
			myAdditionalSpeed = myMaxAdditionalSpeed;
		}
	}

	void OnGUI () {
		Event aEvent = Event.current;
		if (aEvent.type == EventType.MouseDrag) {
			Ray aRay = myGUICamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit aHit;
			int aLayerMask = 512;
			// The drag test accepts mask bits 512 and 256; the press test below accepts only 512.
			aLayerMask |= 256;
			if (Physics.Raycast(aRay, out aHit, Mathf.Infinity, aLayerMask) && aHit.collider.gameObject == gameObject) {
				if (aEvent.delta.x < 0f) {
					myDirection = 1f;
					myPreviousDirection = myDirection;
				}
				if (aEvent.delta.x > 0f) {
					myDirection = -1f;
					myPreviousDirection = myDirection;
				}
				if (aEvent.delta.x == 0f) {
					myAdditionalSpeed = 0f;
					myDirection = 0f;
				}
				// A 10-pixel drag with myMovementMultiplier 0.5 adds 5 to the bonus.
				myAdditionalSpeed += Mathf.Abs(aEvent.delta.x) * myMovementMultiplier;
			}
		} else {
			if (aEvent.type == EventType.MouseDown) {
				Ray aRay = myGUICamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit aHit;
				int aLayerMask = 512;
				if (Physics.Raycast(aRay, out aHit, Mathf.Infinity, aLayerMask) && aHit.collider.gameObject == gameObject) {
					myAdditionalSpeed = 0f;
					myDirection = 0f;
				}
				return;
			}
		}
	}
}
