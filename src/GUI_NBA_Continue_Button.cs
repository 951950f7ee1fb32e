/*
 * When clicked, raises continueEvent with a fixed string, but only if something has subscribed.
 */
using System;
using UnityEngine;

public class GUI_NBA_Continue_Button : MonoBehaviour
{
	private void Awake()
	{
	}

	private void OnClick()
	{
		if (this.continueEvent != null)
		{
			this.continueEvent("Continiue");
		}
	}

	public event Action<string> continueEvent;
}
