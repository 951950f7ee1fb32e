/*
 * When clicked, raises tryAgainEvent with "TryAgain", but only if something has subscribed.
 */
using System;
using UnityEngine;

public class GUI_NBA_Try_Again_Button : MonoBehaviour
{
	private void OnClick()
	{
		if (this.tryAgainEvent != null)
		{
			this.tryAgainEvent("TryAgain");
		}
	}

	public event Action<string> tryAgainEvent;
}
