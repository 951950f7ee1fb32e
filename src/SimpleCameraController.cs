/*
 * Moves the object it is attached to. Dragging with the left mouse button pans it along its own
 * left and down axes by the mouse's movement each frame. A scroll tick starts a steady zoom along
 * world Y that Update continues until it reaches maxIn or maxOut, and scrolling the other way
 * reverses it mid-zoom.
 */
using UnityEngine;

public class SimpleCameraController : MonoBehaviour
{
	private Vector3 myPreviousPos;

	public float maxOut;

	public float maxIn;

	private bool once;

	private bool zoomIn;

	private bool zoomOut;

	private Vector3 savedMousePosition = Vector3.zero;

	private void Update()
	{
		if (zoomIn && base.transform.position.y > maxIn)
		{
			Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
			// Moves 10 units per second regardless of frame rate, for example about 0.17 units per
			// frame at 60 fps.
			position.y -= 10f * Time.deltaTime;
			if (position.y < maxIn)
			{
				position.y = maxIn;
				zoomIn = false;
				zoomOut = false;
			}
			base.transform.position = position;
		}
		if (zoomOut && base.transform.position.y < maxOut)
		{
			Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
			position.y += 10f * Time.deltaTime;
			if (position.y > maxOut)
			{
				position.y = maxOut;
				zoomIn = false;
				zoomOut = false;
			}
			base.transform.position = position;
		}
	}

	private void LateUpdate()
	{
		if (Input.GetMouseButton(0))
		{
			if (!once)
			{
				once = true;
				// Resetting the reference point on the first held frame makes the first delta
				// zero, so the view does not jump when a drag starts.
				savedMousePosition = Input.mousePosition;
			}
			Vector3 mousePosition = Input.mousePosition;
			mousePosition -= savedMousePosition;
			base.transform.position += base.transform.TransformDirection(Vector3.left * mousePosition.x * Time.deltaTime);
			base.transform.position += base.transform.TransformDirection(Vector3.down * mousePosition.y * Time.deltaTime);
			savedMousePosition = Input.mousePosition;
		}
		else
		{
			once = false;
		}
		if (Input.GetAxis("Mouse ScrollWheel") > 0f)
		{
			zoomIn = true;
			zoomOut = false;
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0f)
		{
			zoomIn = false;
			zoomOut = true;
		}
	}
}
