/*
 * Deactivates its own GameObject on Start, once it has initialised.
 */
using UnityEngine;

public class DeactivateOnStart : MonoBehaviour
{
	void Start ()
	{
		base.gameObject.SetActive (false);
	}
}
