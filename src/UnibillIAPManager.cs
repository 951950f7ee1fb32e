/*
 * Connects the game's in-app purchase requests, which arrive as Postmaster messages, to Unibill,
 * and reports results back as the in-app PlayMaker FSM events "Process", "Success", "Failed" and
 * "Restored". A purchase request stores its InAppData and starts a Unibill purchase. Unibill's
 * completion callback then triggers a receipt check against the backend, and only after that does
 * CompleteTransactionAfterValidation run the stored callback or forward restored product ids.
 * Product availability reported at Unibill initialisation gates every request, and myIsRestoring
 * decides whether a completed transaction counts as a purchase or as a restore.
 */
using UnityEngine;
using Unibill.Impl;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using DarkTonic.MasterAudio;

using Unibill;
using com.dummy.unity;

public class UnibillIAPManager : MonoBehaviour {

	/// <summary>
	/// Holds full item ids, compared against PurchasableItem.Id; purchases of these items skip the
	/// Success FSM event and the server sync state.
	/// </summary>
	public List<string> myOverideSuccessScreenIDs;
	public bool GotProductList {
		get {
			return myGotProductList;
		}
	}
	
	/// <summary>
	/// Set true only when initialisation reported none of the catalog, SKU or validation errors
	/// listed in onInitialised.
	/// </summary>
	private bool myGotProductList = false;
	/// <summary>
	/// Set by a restore request and cleared by either purchase request; it routes validated
	/// transactions to the restore path.
	/// </summary>
	private bool myIsRestoring = false;
	/// <summary>
	/// Prepended to the lower-cased product identifier to form the store id, so "Coins100" becomes
	/// "com.calrevios.sdb2.coins100".
	/// </summary>
	private static string prefix = "com.calrevios.sdb2." ;
	/// <summary>
	/// Set by each PM_IN_APP_PURCHASE_ITEM message and reused by PM_IN_APP_PURCHASE_ITEM_AGAIN and
	/// by the failure and completion handlers.
	/// </summary>
	private InAppData myCurrentInAppData = null;
	
	public void Awake(){

		// The handlers are attached before Initialise is called, so they are already in place for
		// any callback that follows.
		Unibiller.onBillerReady += onInitialised;
		Unibiller.onPurchaseComplete += onPurchaseComplete;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		Unibiller.onPurchaseRefunded += onPurchaseRefunded;
		Unibiller.onTransactionsRestored += onTransactionRestored;
		
		Unibiller.Initialise(null);

		if(InitHandler.storeID == STORE_ID.AMAZON_APPSTORE){

			Unibiller.clearTransactions();

		}

	}
	
	
	private void OnEnable() {
		
		// These subscriptions are paired with the removals in OnDisable, so purchase requests are
		// handled only while this component is enabled.
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_IN_APP_PURCHASE_ITEM);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_IN_APP_RESTORE_ITEMS);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_IN_APP_PURCHASE_ITEM_AGAIN);
		
	}	
		
	
	
	private void OnDisable() {
		
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_IN_APP_PURCHASE_ITEM);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_IN_APP_RESTORE_ITEMS);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_IN_APP_PURCHASE_ITEM_AGAIN);

	}
	


	private void onInitialised(UnibillState result){

		CustomUtility.Log("Unibill initialized with result: " + result.ToString());

		var errors = Unibiller.Errors;

		myGotProductList = true;
		
		// Any listed error marks the product list as unavailable; errors not listed leave it true,
		// and a missing catalog stops the scan at once.
		foreach (var err in errors){

			CustomUtility.Log("UnibillError:"+err.ToString());
			if(err==UnibillError.UNRETRIEVED_PRODUCT_CATALOG){

				myGotProductList = false;
				break;

			}else if(err == UnibillError.SKU_NOT_FOUND ||
			         err == UnibillError.AMAZON_NOT_RECOGNIZED ||
			         err == UnibillError.AMAZON_SKU_UNAVAILABLE){
				
				myGotProductList=false;

			}else if(err == UnibillError.AMAZON_SKUS_INVALID ||
			         err == UnibillError.AMAZON_ITEM_ALREADY_ENTITLED ||
			         err == UnibillError.ERROR_VALIDATING_RECEIPT){

				myGotProductList=false;


			}else if(err == UnibillError.NEW_SKU_CREATED_BUT_NOT_UPLOADED_TO_STORE){
				
				myGotProductList=false;

			}
				
		}

		if(myGotProductList){

			// Goes through onProductListReceived, which copies the prices into PlayerPrefs.
			onProductListReceived(true);

		}
	}
	
	private void SetupProductsInPlayerPrefs(){

		CustomUtility.Log("Setting up product in playerprefs. Got productlist: "+myGotProductList.ToString());

		if(myGotProductList){

			for(int i=0;i<Unibiller.AllPurchasableItems.Length;++i){
				
				PurchasableItem item = Unibiller.AllPurchasableItems[i];
				
				CustomUtility.Log("ProductID:" + item.Id + "\nLocalizedPrice:" + item.localizedPriceString + "\n");
				
				// The key is the part of the id after its last dot, e.g.
				// "com.calrevios.sdb2.coins100" gives "coins100"; an id with no dot gives -1 + 1 =
				// 0 and keeps the whole id.
				int splitIndex = item.Id.LastIndexOf ('.') + 1;
				
				string key = item.Id.Substring (splitIndex);
				
				// Items without a localized price keep whatever price was stored before.
				if(item.localizedPriceString != string.Empty){
					
					PlayerPrefs.SetString(key,CustomUtility.DecodeHtmlChars(item.localizedPriceString));
					
				}
				
			}
			
			// Sent once after all items are stored, so listeners can reread the prices.
			Postmaster.GetInstance ().SendMessage (PMMessageType.PM_INAPP_PRICES_UPDATED);
			
		}
		
	}
	
	private void onPurchaseComplete(PurchasableItem item){

		// Nothing is granted here; the item is completed only after the backend receipt check in
		// ReceiptValidation.
		StartCoroutine(ReceiptValidation(item));
	
	}

	private void onPurchaseFailed(PurchaseFailedEvent eventData){
		
		CustomUtility.Log("purchase failed with id: " + eventData.PurchasedItem.Id);

		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Failed");

		myCurrentInAppData.myFunctionToActivateButton ();

		MasterAudio.PlaySound("PurchaseFailed");

		// Turns back on the Facebook pause check that a purchase request turns off.
		FacebookStateMachine.myCheckOnApplicationPause = true;
		
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_FAILED);

		// Only indeterminate and user-cancelled failures are logged to MixPanel; other reasons are
		// reported only through the FSM and Postmaster.
		if (eventData.Reason == PurchaseFailureReason.IndeterminateState) {

			MixPanelHelper.LogTransactionFailed(eventData.PurchasedItem);

		}
		else if (eventData.Reason == PurchaseFailureReason.UserCancelled) {

			MixPanelHelper.LogTransactionCancelled(eventData.PurchasedItem);

		}
		
	}


	/// <summary>
	/// Does the same UI reset as onPurchaseFailed, but sends no PM_IN_APP_PURCHASE_FAILED message
	/// and logs no failure reason, since each caller logs the invalid receipt first.
	/// </summary>
	private void onPurchaseFailedFromReceiptValidation(PurchasableItem item){
		
		CustomUtility.Log("purchase failed with id: " + item.Id);
		
		RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Failed");
		
		myCurrentInAppData.myFunctionToActivateButton ();
		
		MasterAudio.PlaySound("PurchaseFailed");
		
		FacebookStateMachine.myCheckOnApplicationPause = true;
		
	}
	
	/// <summary>
	/// Refunds are only forwarded as a Bratazo event; no game state is changed here.
	/// </summary>
	private void onPurchaseRefunded(PurchasableItem item){

		SeldeVik.BratazoHelper.PurchaseRefunded(item);

	}
	
	private void onTransactionRestored(bool success){
		
		CustomUtility.Log("Transacation Restored. Success?=" + success.ToString());
		
		if (success){
			
			
			FacebookStateMachine.myCheckOnApplicationPause = true;
			
			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Restored");
			
			// A successful restore queues a server sync state on the Facebook state machine, as a
			// successful purchase does.
			FB_ServerSyncState state = new FB_ServerSyncState();
			
			RootSingleton.instance.myFacebookStateMachine.AddState(state,false);

		}else{

			RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Failed");
		
		}
		
		
	}
	
	private void onProductListReceived(bool success){

		CustomUtility.Log("onProductListReceived called in UnibillIAPManager");
		myGotProductList = success;
		
		if(myGotProductList){
			
			SetupProductsInPlayerPrefs();
			
		}
		
	}
	
	private void CompleteTransactionAfterValidation(PurchasableItem item, bool validityChecked){
		
		if (myIsRestoring){
			
			// During a restore, each validated item is announced by its id suffix after the last
			// dot, and no purchase callback runs.
			int splitIndex = item.Id.LastIndexOf ('.') + 1;
			
			var productId = item.Id.Substring (splitIndex);
			
			CustomUtility.Log("Restoring Item: " + item.Id.ToString());
			
			Postmaster.GetInstance ().SendMessage (PMMessageType.PM_RESTORE_ITEM,productId);
			
			
		}else{
			
			// Without a pending request, such as a transaction delivered at app start, the item is
			// only logged.
			if (myCurrentInAppData == null || myCurrentInAppData.myFunction == null){
				
				CustomUtility.Log("Received purchaseSuccesEvent on app start: " + item.Id);
				return;
			}
			
			FacebookStateMachine.myCheckOnApplicationPause = true;
			
			CustomUtility.Log("purchased product: " + item.Id);
			
			myCurrentInAppData.myFunction();
			
			// Override ids skip the Success event and the server sync, but the sound and the
			// MixPanel logging still happen.
			if(!myOverideSuccessScreenIDs.Contains(item.Id)){
				
				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Success");
				
				FB_ServerSyncState state = new FB_ServerSyncState();
				
				RootSingleton.instance.myFacebookStateMachine.AddState(state,false);
			
			}

			MasterAudio.PlaySound("PurchaseSuccess");

			// validityChecked is false when the receipt check failed or gave an unknown answer and
			// the transaction was completed anyway.
			MixPanelHelper.LogTransaction(item,validityChecked);

		}

	}
	
	
	
	
	private void ReceiveMessage(EventMessage aMessage) {

		Debug.Log("UnibillMgrReceveMessage: "+aMessage.PMMessageType.ToString());
		
		if(aMessage.PMMessageType == PMMessageType.PM_IN_APP_PURCHASE_ITEM){
			
			myIsRestoring = false;
			
			// UserData must be an InAppData, or the cast throws.
			InAppData data = (InAppData)aMessage.UserData;

			myCurrentInAppData = data;

			// Without a product list, the request fails at once and the caller's button is
			// re-enabled.
			if(!myGotProductList){
				
				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Failed");
				
				myCurrentInAppData.myFunctionToActivateButton();
				
			}else{

				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Process");
				
				// Turned off while the store flow is open; purchase completion, purchase failure
				// and a successful restore turn it back on.
				FacebookStateMachine.myCheckOnApplicationPause = false;
				
				string sku = data.myProductIdentifier.ToLower();
				
				// The stored user id is passed along with the prefixed SKU.
				Unibiller.initiatePurchase(prefix+sku,SeldeVik.BratazoEngine.instance.userManager.storedUser.userId);

			}


		}else if(aMessage.PMMessageType == PMMessageType.PM_IN_APP_RESTORE_ITEMS){


			// A restore is attempted only when there is a product list; otherwise the FSM gets
			// Failed and myIsRestoring keeps its value.
			if(myGotProductList){
				
				myIsRestoring = true;
				
				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Process");
				
				FacebookStateMachine.myCheckOnApplicationPause = false;
				
				Unibiller.restoreTransactions();
				
				
			}else{
				
				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Failed");
				
			}
			
		}else if(aMessage.PMMessageType == PMMessageType.PM_IN_APP_PURCHASE_ITEM_AGAIN){
			
			myIsRestoring = false;
			
			if(myGotProductList){
				
				RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_INAPP_MANAGER).SendEvent("Process");
				
				// Reuses the product of the last PM_IN_APP_PURCHASE_ITEM request; when there is no
				// product list, nothing is sent at all, not even Failed.
				string sku = myCurrentInAppData.myProductIdentifier.ToLower();
				
				Unibiller.initiatePurchase(prefix+sku,SeldeVik.BratazoEngine.instance.userManager.storedUser.userId);
				
			}
			
		}
		
	}


	private IEnumerator ReceiptValidation(PurchasableItem item) {

		WWWForm form = new WWWForm();

		CustomUtility.Log("Receipt: "+item.receipt);

		// Google Play and Amazon receipts are posted as they are, and any other store's receipt is
		// Base64-encoded first.
		if(InitHandler.storeID == STORE_ID.GOOGLE_PLAY){
		
			form.AddField("receipt",item.receipt);
		
		}else if(InitHandler.storeID == STORE_ID.AMAZON_APPSTORE){

			form.AddField("receipt",item.receipt);

		}else{

			form.AddField("receipt",CustomUtility.Base64Encode(item.receipt));

		}

		form.AddField("storeID",InitHandler.storeID.ToString());

		// Any backend address containing "dev" marks the check as a sandbox check.
		if(InitHandler.backendAdress.Contains("dev")){
			
			form.AddField("sandbox",1);
			
		}else{
			
			form.AddField("sandbox",0);
			
		}


		string path = InitHandler.backendAdress+"CheckReceipt.php";
		
		WWW request = new WWW(path,form);

		CustomUtility.Log("About to validate receipt: "+ System.Text.Encoding.UTF8.GetString(form.data));
		
		// Waits for the POST to finish before reading error or text.
		yield return request;

		// The mixpanel_start_tutorial preference records whether the last conclusive check
		// returned an invalid receipt. After one, errors and unknown replies count as failures
		// until a later Success clears the flag; otherwise they complete the purchase with
		// validityChecked false.
		if(request.error != null){

			CustomUtility.Log("Error validating receipt: "+request.error);

			if(!NordeRen.UserPrefs.GetBool("mixpanel_start_tutorial",false)){
				CustomUtility.Log("Error validating receipt but completing transaction with 'false'");
				CompleteTransactionAfterValidation(item, false);
			}else{
				CustomUtility.Log("Error validating receipt and calling inPurchaseFailedFromReceiptValidation");
				MixPanelHelper.LogInvalidReceipt(item);
				onPurchaseFailedFromReceiptValidation(item);
			}

		}else{
		
			// Success is tested before Invalid_receipt, so a reply that contains both counts as
			// valid.
			if(request.text.Contains("Success")){

				CustomUtility.Log("Success validating receipt:"+request.text);

				NordeRen.UserPrefs.SetBool("mixpanel_start_tutorial",false);
				NordeRen.UserPrefs.Save();

				CompleteTransactionAfterValidation(item, true);

			}else if(request.text.Contains("Invalid_receipt")){

				CustomUtility.Log("Invalid receipt:"+request.text);

				NordeRen.UserPrefs.SetBool("mixpanel_start_tutorial",true);
				NordeRen.UserPrefs.Save();

				MixPanelHelper.LogInvalidReceipt(item);

				onPurchaseFailedFromReceiptValidation(item);

			}else{
				
				CustomUtility.Log("Receipt validation finished with unknown content: "+request.text);
				
				if(!NordeRen.UserPrefs.GetBool("mixpanel_start_tutorial",false)){
					CustomUtility.Log("completing transaction with CompleteTransactionAfterValidation 'false'");
					CompleteTransactionAfterValidation(item, false);
				}else{
					CustomUtility.Log("Unknonwn receipt return and calling inPurchaseFailedFromReceiptValidation");
					MixPanelHelper.LogInvalidReceipt(item);
					onPurchaseFailedFromReceiptValidation(item);
				}
				
			}
		
		}
		
	}

}
