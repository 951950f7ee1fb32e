/*
 * Starts an in-app purchase of a video using data given by SetInAppData, which must be called
 * before a click. That call points purchase success at a message carrying the product identifier,
 * and points button reactivation at an empty method.
 */
using System;
using UnityEngine;

public class GUI_PM_NBA_Buy_Video_Button : MonoBehaviour
{
	public void SetInAppData(InAppData someData)
	{
		this.myCurrentInAppData = someData;
		this.myCurrentInAppData.myFunction = new Action(this.OnPurchaseSuccess);
		this.myCurrentInAppData.myFunctionToActivateButton = new Action(this.OnReactivate);
	}

	private void OnClick()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_ITEM, this.myCurrentInAppData);
	}

	private void OnPurchaseSuccess()
	{
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, this.myCurrentInAppData.myProductIdentifier);
	}

	private void OnReactivate()
	{
	}

	private InAppData myCurrentInAppData;
}
