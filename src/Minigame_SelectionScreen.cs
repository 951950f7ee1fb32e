/*
 * Marks the minigame screen as last visited whenever this component is enabled.
 */
using UnityEngine;

public class Minigame_SelectionScreen : MonoBehaviour
{
	void OnEnable ()
	{
		SeldeVik.BratazoScreenTracker.SetLastScreen (SeldeVik.BratazoScreenTracker.TrackScreen.MiniGame);
	}
}
