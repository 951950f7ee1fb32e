/*
 * A child button that hands its NGUI click to whoever listens on onClick (its parent screen).
 */
using System;
using UnityEngine;

public class OnClickToParent : MonoBehaviour
{
	public Action onClick;

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick();
		}
	}
}
