/*
 * Gives a clicked object an OnClick handler whose body is empty.
 */
using UnityEngine;

public class GameCenterTestButton : MonoBehaviour {

	void OnClick () {
	}

}
