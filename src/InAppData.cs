/*
 * One in-app purchase request, the payload of PM_IN_APP_PURCHASE_ITEM: the product id, what to do
 * when the purchase succeeds, and how to re-enable the buy button when it does not. A class, so
 * "no request" is null.
 */
using System;

[Serializable]
public class InAppData
{
	public string myProductIdentifier;
	public Action myFunction;
	public Action myFunctionToActivateButton;
}
