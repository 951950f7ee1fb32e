/*
 * Scans Camera.allCameras in order, stopping at the first camera named "_Main Camera".
 */
using UnityEngine;

public class TutorialWorldPosToLocal : MonoBehaviour {
	private void Awake()
	{
		for (int i = 0; i < Camera.allCameras.Length; i++)
		{
			if (Camera.allCameras[i].name == "_Main Camera")
			{
				break;
			}
		}
	}
}
