/*
 * Camera effect kinds, where NUM_OF_CAMERA_EFFECTS, value 3, counts the entries before it.
 */
using System.Runtime.CompilerServices;

public enum CameraEffect
{
	CE_VIGNETTE,

	CE_SPEED_PARTICLE,

	CE_CLEAR_ALL,

	NUM_OF_CAMERA_EFFECTS
}
