/*
 * Drags the map camera sideways with the finger. CameraIsMoving is true from the first drag of a
 * press until the next press, so the click that ends a drag does not open a map button.
 */
using UnityEngine;

public class MapSwitcher : MonoBehaviour
{
	public Transform myCameraTransform;
	public float myDragSpeed = 0.01f;

	public bool CameraIsMoving { get; private set; }

	public void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			CameraIsMoving = false;
		}
	}

	public void OnDrag(Vector2 delta)
	{
		if (delta.x == 0.0f)
		{
			return;
		}

		CameraIsMoving = true;
		if (myCameraTransform != null)
		{
			myCameraTransform.localPosition -= new Vector3(delta.x * myDragSpeed, 0.0f, 0.0f);
		}
	}
}
