/*
 * The aiming line: while the line is switched on (PM_GAME_AIMING_LINE true, as in fever mode) and
 * the player aims, the line object stands at the ball, stretched by the shot's force.
 */
using UnityEngine;

public class AimingController : MonoBehaviour
{
	public GameObject myLine;

	private bool myShowLine;

	void Awake()
	{
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GAME_AIMING_LINE);
	}

	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GAME_AIMING_LINE);
	}

	public void ShowAimingLine(Vector3 aPosition, float aForce, float aLength)
	{
		bool show = myShowLine && aLength > 0f;
		myLine.SetActive(show);
		if (show)
		{
			myLine.transform.position = aPosition;
			myLine.transform.localScale = new Vector3(1f, 1f, aForce);
		}
	}

	private void ReceiveMessage(EventMessage aMessage)
	{
		myShowLine = (bool)aMessage.UserData;
	}
}
