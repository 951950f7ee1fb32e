/*
 * Turns the linked leaderboard's global mode on or off, as chosen by myActivate.
 */
using UnityEngine;

public class GUI_GlobalLeaderboardButton : MonoBehaviour
{
	private void OnClick()
	{
		if (this.myActivate)
		{
			this.myLeaderboard.ActivateGlobal();
		}
		else
		{
			this.myLeaderboard.DeactivateGlobal();
		}
	}

	public bool myActivate;

	public LeaderboardScreen myLeaderboard;
}
