/*
 * The camera sorts transparent objects by depth along its view axis, even in edit mode.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class Perspective2DSortMode : MonoBehaviour
{
	private void Awake()
	{
		GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
	}
}
