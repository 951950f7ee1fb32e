/*
 * Scrolls the main texture's X offset at myNormalSpeed plus a bonus that decays by myDecreaseSpeed
 * per second, is capped at myMaxAdditionalSpeed and grows as the pointer drags across the object;
 * a press on the object pauses scrolling until the mouse button is released. Leftward drags scroll
 * with direction 1, rightward with -1.
 */
using UnityEngine;

public class rotatemeuv : MonoBehaviour {
	public float myNormalSpeed = 0.1f;
	private float myAdditionalSpeed;
	public float myDecreaseSpeed = 0.2f;
	public Camera myGUICamera;
	private Material myMaterial;
	private float myDirection = 1f;
	public float myMaxAdditionalSpeed = 1.4f;
	private float myPreviousDirection = 1f;
	public float myMovementMultiplier = 0.0005f;

	void Start () {
		myDirection = 1f;
		myPreviousDirection = myDirection;
	}

	void OnEnable () {
		myDirection = 1f;
		myPreviousDirection = myDirection;
		// Renderer.material gives this renderer its own material instance, so only this object's
		// texture scrolls.
		myMaterial = gameObject.GetComponent<Renderer>().material;
	}

	void Update () {
		myAdditionalSpeed -= myDecreaseSpeed * Time.deltaTime;
		if (myAdditionalSpeed < 0f) {
			myAdditionalSpeed = 0f;
		}
		Vector2 aOffset = myMaterial.GetTextureOffset("_MainTex");
		// With the defaults the offset moves 0.1 per second at rest and up to 1.5 per second with
		// a full 1.4 bonus.
		aOffset.x += myDirection * Time.deltaTime * (myNormalSpeed + myAdditionalSpeed);
		// Offsets above 1 wrap to their fraction, 1.25 becoming 0.25; negative offsets are left
		// unwrapped.
		if (1f < aOffset.x) {
			aOffset.x -= Mathf.Floor(aOffset.x);
		}
		myMaterial.SetTextureOffset("_MainTex", aOffset);
		if (Input.GetMouseButtonUp(0) && myDirection == 0f) {
			myDirection = myPreviousDirection;
		}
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
				// With the default multiplier 0.0005, a 200-pixel drag adds 0.1 to the bonus.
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
