/*
 * Message that pairs a target field-of-view value with a duration, both stored as floats.
 */
using System.Runtime.CompilerServices;

public struct CameraFOVMessage
{
	public float myTargetFOV;

	public float myDuration;
}
