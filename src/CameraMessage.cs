/*
 * Payload of PM_CAMERA_FOLLOW_OBJECT: the object the in-game camera is to follow and how. The
 * slow-motion final ball asks for a camera that turns with its target and moves there smoothly.
 */
using UnityEngine;

public class CameraMessage
{
	public GameObject myTarget;
	public bool myLookAtTarget;
	public bool myInstant;

	public CameraMessage(bool aLookAtTarget, bool anInstant)
	{
		myLookAtTarget = aLookAtTarget;
		myInstant = anInstant;
	}
}
