/*
 * Drives the ball shop screen. It keeps per-brand lists of ball levels and mirrors their shop
 * states into a persisted dictionary keyed by ball name. The active brand's balls are shown in a
 * pooled, centerable carousel with purchase, video, equip and spinner panels. Awake snapshots the
 * inspector levels as defaults, builds the pool, loads saved states and subscribes to messages;
 * OnEnable reloads states, applies bonus-reward unlocks and refreshes the UI. Buying with coins,
 * watching videos and completing an in-app purchase all end the same way: the previously equipped
 * ball becomes equippable, the chosen one becomes equipped, and states and the equipped material
 * are saved.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SerializableData;
using SeldeVik;


/// <summary>
/// Serializable so it can be edited in the inspector; myState, myCoinCost, myLockKey and
/// myCurrentIndex are also changed at runtime by BallShopManager.
/// </summary>
[System.Serializable]
public class BallLevel
{
	public string myName;
	public Balls myBall;
	/// <summary>
	/// Material name that becomes the player's current ball material when this ball is equipped.
	/// </summary>
	public string myBallMaterial;
	/// <summary>
	/// Text shown as the lock label on the carousel object; UpdateBallUnlockLevels overwrites it
	/// with localized strings, and a null value leaves the existing label untouched.
	/// </summary>
	public string myLockKey;
	/// <summary>
	/// Price in coins; overwritten in Awake from server prefs keyed by the ball's enum name,
	/// falling back to 0.
	/// </summary>
	public int myCoinCost;
	/// <summary>
	/// Current shop state; a saved value in the PlayerBallStates dictionary overrides the inspector
	/// value on load.
	/// </summary>
	public ShopLevelState myState;
	/// <summary>
	/// Receives the newly selected carousel index when PM_BALLSHOP_ACTIVEBALL arrives while this
	/// level is the active one.
	/// </summary>
	public int myCurrentIndex;
	/// <summary>
	/// Videos needed for the video reward; the remaining count shown is this minus the watched
	/// count stored under myName plus "VideosWatched".
	/// </summary>
	public int myNrOfVideos;
}




/// <summary>
/// All ball levels of one brand; BallShopManager.myLevels holds one of these per brand, indexed by
/// the integer value of BallBrands.
/// </summary>
[System.Serializable]
public class BallLevelList
{
    public string myName;
    public List<BallLevel> myLevels;
}
public class BallShopManager : MonoBehaviour
{
	/// <summary>
	/// Created in Awake from myBallPrefab; SetupBalls takes objects from it and returns them so the
	/// carousel count matches the active brand.
	/// </summary>
	private GameObjectPool myBallPool;
	public GameObject myBallPrefab;
	/// <summary>
	/// Carousel whose object i shows level i of the active brand.
	/// </summary>
	public CenterOnClosestObject myActiveBalls;
	public Transform myGridParent;
	public UIGrid myGrid;
	public UIDraggablePanel myDraggablePanel;
	public BallSwapper myBallSwapper;
	/// <summary>
	/// Index into the active brand's level list; reset to 0 by SetupBalls and changed by
	/// PM_BALLSHOP_ACTIVEBALL messages.
	/// </summary>
	private int myCurrentActiveBallIndex;
	private BallBrands myActiveBallBrand;
	/// <summary>
	/// Indexed by (int)BallBrands; GetServerPrefInfo reads indices 0 to 4, so at least five brand
	/// lists are needed.
	/// </summary>
	public List<BallLevelList> myLevels = new List<BallLevelList>();
	/// <summary>
	/// Copy of the inspector levels made in Awake before any saved state is applied; Reset restores
	/// states from it, so it must keep the same brand and ball layout as myLevels.
	/// </summary>
	private List<BallLevelList> myDefaultLevels;


	public UILabel myTitleLabel;
	public UILabel myCoinCostLabel;
    public UILabel myPriceLabel;
    public UILabel myNrVideodLabel;

	public List<GUI_BallShop_Button> myGymButtons = new List<GUI_BallShop_Button>();

	public GameObject myPurchaseRoot;
	public GameObject myEquipRoot;
	public GameObject myEquippedRoot;

    public GameObject myInAppPurchaseRoot;

    public GameObject mySpinnerRoot;

    public GameObject myVideoRoot;

	/// <summary>
	/// Material of the equipped ball; read from the player in Awake and OnEnable, and written back
	/// to the player in OnDisable and Save.
	/// </summary>
	private string myCurrentEquippedBallMaterial;

	public GameObject myBuyParticle;
	/// <summary>
	/// Local scale set on every ball that AddBalls moves into the carousel.
	/// </summary>
	private Vector3 myScrollableBallScale = new Vector3(1,1,1);

	/// <summary>
	/// Persisted states: the key is the Balls enum name and the value is the ShopLevelState stored
	/// as a boxed double. Readers unbox it as double before casting, so any other boxed type would
	/// throw InvalidCastException.
	/// </summary>
	private Dictionary<string, object> myBallStates;

	/// <summary>
	/// Shared request object for in-app purchases; its product identifier is set before each
	/// request and read back in InAppSuccess.
	/// </summary>
	private InAppData myInAppData;

	void Awake()
	{

        // The in-app handler is given InAppSuccess for a completed purchase and Reactivate for
        // re-enabling the button.
        myInAppData = new InAppData();
        myInAppData.myFunction = InAppSuccess;
        myInAppData.myFunctionToActivateButton = Reactivate;
        
		// Deep copy of each BallLevel, so later runtime changes to myLevels do not alter the
		// defaults; the BallLevelList names are not copied.
		myDefaultLevels = new List<BallLevelList>(myLevels.Count);
		for (int i = 0; i < myLevels.Count; ++i) {
			myDefaultLevels.Add(new BallLevelList());
			myDefaultLevels[i].myLevels = new List<BallLevel>(myLevels[i].myLevels.Count);
			for(int j = 0; j < myLevels[i].myLevels.Count; ++j) {
				myDefaultLevels[i].myLevels.Add(new BallLevel());
				myDefaultLevels[i].myLevels[j].myBall = myLevels[i].myLevels[j].myBall;
				myDefaultLevels[i].myLevels[j].myBallMaterial = myLevels[i].myLevels[j].myBallMaterial;
				myDefaultLevels[i].myLevels[j].myCoinCost = myLevels[i].myLevels[j].myCoinCost;
				myDefaultLevels[i].myLevels[j].myCurrentIndex = myLevels[i].myLevels[j].myCurrentIndex;
				myDefaultLevels[i].myLevels[j].myLockKey = myLevels[i].myLevels[j].myLockKey; 
				myDefaultLevels[i].myLevels[j].myName = myLevels[i].myLevels[j].myName;
				myDefaultLevels[i].myLevels[j].myState = myLevels[i].myLevels[j].myState;
                myDefaultLevels[i].myLevels[j].myNrOfVideos = myLevels[i].myLevels[j].myNrOfVideos;
			}
		}

		// BallInitCallback is passed in so each pooled ball gets linked to the carousel and drag
		// panel.
		myBallPool = new GameObjectPool(myBallPrefab, 10, BallInitCallback);
		
		Player currentPlayer = RootSingleton.instance.CurrentPlayer;
		myCurrentEquippedBallMaterial = currentPlayer.myCurrentBallMaterial;
		myActiveBallBrand = BallBrands.CLASSICA;
		// Saved states are applied to myLevels here; if nothing is saved yet, the inspector's
		// EQUIPPED balls become the initial dictionary.
		LoadBallLevels();

		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_GYM);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_BALLSHOP_ACTIVEBALL);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_RESET);
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_RESTORE_ITEM);

        // Selects the CLASSICA button by its enum index, so myGymButtons must be ordered like
        // BallBrands.
        myGymButtons[(int)myActiveBallBrand].Select();

        // Coin costs from server prefs replace the inspector values.
        GetServerPrefInfo();
	}

	/// <summary>
	/// Rebuilds the saved dictionary from the in-memory levels, recording only equipped balls. The
	/// break leaves only the inner loop, so each brand contributes at most its first EQUIPPED ball.
	/// When several brands have one, the material of the last brand scanned becomes the equipped
	/// material. All other balls get no entry and keep their current state on the next load.
	/// </summary>
	private void SetupDefaultBalls()
	{
		myBallStates.Clear();
		for(int i = 0; i < myLevels.Count; ++i) {
			for (int j = 0; j < myLevels[i].myLevels.Count; ++j) {
				if (myLevels[i].myLevels[j].myState == ShopLevelState.EQUIPPED) {
					myBallStates.Add(myLevels[i].myLevels[j].myBall.ToString(), (double)ShopLevelState.EQUIPPED);
					myCurrentEquippedBallMaterial = myLevels[i].myLevels[j].myBallMaterial;
					break;
				}
			}
		}
		
		SaveBallLevels();
		NordeRen.UserPrefs.Save();
	}
	
	/// <summary>
	/// Applies bonus rewards of type RT_BALL to their brand's list. The rewarded ball's lock text
	/// becomes the localized MAP_LEVEL string with _TAG_ replaced by the reward level. Once the
	/// player's rank reaches that level, a LOCKEDFIX ball turns EQUIPPABLE in both myLevels and the
	/// dictionary. The dictionary change is not saved here; a later Save or SaveBallLevels writes
	/// it.
	/// </summary>
	void UpdateBallUnlockLevels()
	{
		List<BonusReward> bonusRewards = RootSingleton.instance.CurrentPlayer.myBonusRewards;
		int currentRank = RootSingleton.instance.CurrentPlayer.GetRank();
		for(int i = 0; i < bonusRewards.Count ; ++i) {
			if (bonusRewards[i].myRewardType == RewardType.RT_BALL) {
				for(int j = 0; j < myLevels[(int)bonusRewards[i].myBallBrand].myLevels.Count; ++j) {
					if (myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myBall == bonusRewards[i].myBall) {
						// Example: a reward at level 12 yields the MAP_LEVEL text with 12 in place
						// of _TAG_.
						myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myLockKey = Language.Get("MAP_LEVEL").Replace("_TAG_", bonusRewards[i].myLevel.ToString());
					}
					else if (myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myBall == Balls.AVIAN_LUCKY8)
					{
						// AVIAN_LUCKY8 gets the generic locked text whenever it sits in the brand
						// of a ball reward and is not itself the rewarded ball.
						myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myLockKey = Language.Get("BALLSHOP_LOCKED");
					}
					
					// Rank 12 with reward level 12 unlocks, rank 11 does not; only LOCKEDFIX balls
					// are promoted, so bought or equipped balls keep their state.
					if (myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myBall == bonusRewards[i].myBall &&
					    myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myState == ShopLevelState.LOCKEDFIX && currentRank >= bonusRewards[i].myLevel) {
						myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myState = ShopLevelState.EQUIPPABLE;
						SetBallState(myLevels[(int)bonusRewards[i].myBallBrand].myLevels[j].myBall, ShopLevelState.EQUIPPABLE);
					}
				}
			}
		}
		// Refreshes lock labels for the active brand only; other brands get theirs when SetupBalls
		// runs for them.
		for(int i = 0; i < myLevels[(int)myActiveBallBrand].myLevels.Count; ++i) {
			if (myLevels[(int)myActiveBallBrand].myLevels[i].myState == ShopLevelState.LOCKEDFIX ||
			    myLevels[(int)myActiveBallBrand].myLevels[i].myState == ShopLevelState.LOCKED_SPINNER) {
				myActiveBalls.SetLockLabelOnSpecificObject(i,myLevels[(int)myActiveBallBrand].myLevels[i].myLockKey);
			}
		}
	}

	/// <summary>
	/// Loads coin costs for the first five brand lists by index.
	/// </summary>
	void GetServerPrefInfo()
	{
		GetServerPrefValueNew("APEX", 0);
		GetServerPrefValueNew("AVIAN", 1);
		GetServerPrefValueNew("CLASSICA", 2);
		GetServerPrefValueNew("GAZELLE", 3);
		GetServerPrefValueNew("OLYMPIA", 4);
	}

	/// <summary>
	/// Pricing path from JSON. The parsed dictionary needs keys "0", "1" and so on up to its count
	/// minus one, each holding a dictionary with a "coin" entry. Entry i sets the cost of ball i in
	/// the brand at anIndex, and a missing key or more entries than balls throws.
	/// </summary>
	void GetServerPrefValue(string aJson, int anIndex)
	{
		Dictionary<string, object> ballInfo = PelvoViaNewExtensions.dictionaryFromJson(aJson);
		for(int i = 0; i < ballInfo.Count; ++i)
		{
			var markersInfo = ballInfo[i.ToString()] as Dictionary<string, object>;
			myLevels[anIndex].myLevels[i].myCoinCost = System.Convert.ToInt32(markersInfo["coin"]);
		}
	}

	/// <summary>
	/// Each ball's cost is the server-pref integer stored under its Balls enum name, or 0 when that
	/// key is absent.
	/// </summary>
	void GetServerPrefValueNew(string anID, int anIndex)
	{
		for(int i = 0; i < myLevels[anIndex].myLevels.Count; ++i)
		{
			myLevels[anIndex].myLevels[i].myCoinCost = NordeRen.ServerPrefs.GetInt(myLevels[anIndex].myLevels[i].myBall.ToString(), 0);
		}
	}
	
	/// <summary>
	/// Runs each time the shop is shown: reload saved states, apply reward unlocks, take the
	/// player's material, then refresh the carousel and panels. Unlocks come after loading, so the
	/// loaded states cannot overwrite them in myLevels.
	/// </summary>
	void OnEnable()
	{ 
		LoadBallLevels();
		UpdateBallUnlockLevels();
		Player currentPlayer = RootSingleton.instance.CurrentPlayer;
		myCurrentEquippedBallMaterial = currentPlayer.myCurrentBallMaterial;
		UpdateBallsOnActiveBrand();
		UpdateBars();

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_BALLSHOP_NOTIFICATION, false);
        BratazoScreenTracker.SetLastScreen(BratazoScreenTracker.TrackScreen.BallShop);
	}
	
	/// <summary>
	/// Hands the equipped material back to the player, so the player object holds it even when Save
	/// was not called.
	/// </summary>
	void OnDisable()
	{
		Player currentPlayer = RootSingleton.instance.CurrentPlayer;
		currentPlayer.myCurrentBallMaterial = myCurrentEquippedBallMaterial;
	}
	
	/// <summary>
	/// Unsubscribes from the same four message types subscribed in Awake.
	/// </summary>
	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_GYM);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_BALLSHOP_ACTIVEBALL);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_RESET);
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_RESTORE_ITEM);
	}


	/// <summary>
	/// Copies saved states into myLevels; balls without a dictionary entry keep whatever state they
	/// already had. The value is unboxed as double and then cast to int, e.g. a stored 3.0 becomes
	/// state value 3.
	/// </summary>
	void UpdateUserBalls()
	{
		for(int i = 0; i < myLevels.Count; ++i) {
			for (int j = 0; j < myLevels[i].myLevels.Count; ++j) {
				if (myBallStates.ContainsKey(myLevels[i].myLevels[j].myBall.ToString())) {
					
					myLevels[i].myLevels[j].myState = (ShopLevelState)(int)((double)myBallStates[myLevels[i].myLevels[j].myBall.ToString()]);
				}
			}	
		}	
	}

	/// <summary>
	/// Reads PlayerBallStates from user prefs. When none exist yet, it starts an empty dictionary
	/// and fills it from the inspector's equipped balls, which also saves it.
	/// </summary>
	private void LoadBallLevels()
	{
		myBallStates = NordeRen.UserPrefs.GetDictionary("PlayerBallStates");

		if (myBallStates == null) {
			myBallStates = new Dictionary<string, object>();
			SetupDefaultBalls();
		}
		UpdateUserBalls();	
	}
	
	private void SaveBallLevels()
	{
		NordeRen.UserPrefs.SetDictionary("PlayerBallStates", myBallStates);
		NordeRen.UserPrefs.Save();
	}
	
	/// <summary>
	/// Writes the equipped material to both the player and the PlayerBallMaterial user pref and
	/// persists the state dictionary; every equip path calls this after changing states.
	/// </summary>
	private void Save()
	{
		Player currentPlayer = RootSingleton.instance.CurrentPlayer;
		currentPlayer.myCurrentBallMaterial = myCurrentEquippedBallMaterial;
		SaveBallLevels();
        NordeRen.UserPrefs.SetString("PlayerBallMaterial", myCurrentEquippedBallMaterial);
		NordeRen.UserPrefs.Save();
	}

    /// <summary>
    /// Shows how many videos remain for the active ball, e.g. myNrOfVideos 3 with 1 watched gives
    /// "Watch 2".
    /// </summary>
    public void UpdateVideoLabel()
    {
        BallLevel ball = myLevels[(int)myActiveBallBrand].myLevels[myCurrentActiveBallIndex];
        int videosWatched = NordeRen.UserPrefs.GetInt(ball.myName+"VideosWatched", 0);
        myNrVideodLabel.text = "Watch " + (ball.myNrOfVideos - videosWatched);
    }
	
	/// <summary>
	/// Sets the title and shows the panels that match the active ball's state. Each listed state
	/// sets all six roots explicitly; a state that is not listed leaves them as they were.
	/// </summary>
	private void UpdateBars()
	{
		BallLevel myCurrentLevel = myLevels[(int)myActiveBallBrand].myLevels[myCurrentActiveBallIndex];
		myTitleLabel.text = myCurrentLevel.myName;
		switch(myCurrentLevel.myState)
		{
			case ShopLevelState.PURCHASE:
                myInAppPurchaseRoot.SetActive(false);
				myEquippedRoot.SetActive(false);
				myEquipRoot.SetActive(false);
				myPurchaseRoot.SetActive(true);
                myVideoRoot.SetActive(true);
                mySpinnerRoot.SetActive(false);
				myCoinCostLabel.text = CustomUtility.IntToSpacedString(myCurrentLevel.myCoinCost) + " " + CustomUtility.Coin;
                int myVideosWatched = NordeRen.UserPrefs.GetInt(myCurrentLevel.myName + "VideosWatched", 0);
                myNrVideodLabel.text = "Watch " + (myCurrentLevel.myNrOfVideos - myVideosWatched);
				break;
			case ShopLevelState.EQUIPPABLE:
                myInAppPurchaseRoot.SetActive(false);
                myPurchaseRoot.SetActive(false);
                myVideoRoot.SetActive(false);
                myEquipRoot.SetActive(true);
				myEquippedRoot.SetActive(false);
                mySpinnerRoot.SetActive(false);
				break;
			case ShopLevelState.EQUIPPED:
                myPurchaseRoot.SetActive(false);
                myVideoRoot.SetActive(false);
                myEquipRoot.SetActive(false);
				myEquippedRoot.SetActive(true);
                myInAppPurchaseRoot.SetActive(false);
                mySpinnerRoot.SetActive(false);
				break;
			// Fixed-locked balls hide every action panel, leaving the carousel's lock label as the
			// only hint.
			case ShopLevelState.LOCKEDFIX:
                myPurchaseRoot.SetActive(false);
                myVideoRoot.SetActive(false);
                myEquipRoot.SetActive(false);
				myEquippedRoot.SetActive(false);
                myInAppPurchaseRoot.SetActive(false);
                mySpinnerRoot.SetActive(false);
				break;
			case ShopLevelState.PURCHASE_REAL_MONEY:
                myInAppPurchaseRoot.SetActive(true);
                myPurchaseRoot.SetActive(false);
                myVideoRoot.SetActive(true);
                myEquipRoot.SetActive(false);
                myEquippedRoot.SetActive(false);
                mySpinnerRoot.SetActive(false);
                // The localized price is read from PlayerPrefs under the product identifier,
                // falling back to "$0.99" when no price has been stored.
                myPriceLabel.text = PlayerPrefs.GetString(GetProductIndentifier(myCurrentLevel.myBall),"$0.99");
                int myVideosWatched2 = NordeRen.UserPrefs.GetInt(myCurrentLevel.myName + "VideosWatched", 0);
                myNrVideodLabel.text = "Watch " + (myCurrentLevel.myNrOfVideos - myVideosWatched2);
                break;
            case ShopLevelState.LOCKED_SPINNER:
                myInAppPurchaseRoot.SetActive(false);
                myPurchaseRoot.SetActive(false);
                myVideoRoot.SetActive(false);
                myEquipRoot.SetActive(false);
                myEquippedRoot.SetActive(false);
                mySpinnerRoot.SetActive(true);
                break;
		}
	}

	/// <summary>
	/// Pushes lock texts and states of the active brand to the carousel without changing its object
	/// count; a null lock key leaves the existing label.
	/// </summary>
	private void UpdateBallsOnActiveBrand()
	{
		for(int i = 0; i < myLevels[(int)myActiveBallBrand].myLevels.Count; ++i) {
			if (myLevels[(int)myActiveBallBrand].myLevels[i].myLockKey != null) {
				myActiveBalls.SetLockLabelOnSpecificObject(i,myLevels[(int)myActiveBallBrand].myLevels[i].myLockKey);
			}
			myActiveBalls.SetStateOnSpecificObject(i,myLevels[(int)myActiveBallBrand].myLevels[i].myState);
		}
	}

	/// <summary>
	/// Inserts or replaces a state in the dictionary as a boxed double, the type that
	/// UpdateUserBalls and the restore handler unbox. Nothing is persisted here.
	/// </summary>
	void SetBallState(Balls aBall, ShopLevelState aState)
    {
		if (myBallStates.ContainsKey(aBall.ToString())) {
			myBallStates[aBall.ToString()] = (double)(int)aState;
		}
		else
		{
			myBallStates.Add(aBall.ToString(), (double)(int)aState);
		}
		
	}

	public BallLevel GetCurrentBallLevel()
	{
		List<BallLevel> ballList = myLevels[(int)myActiveBallBrand].myLevels;
		return ballList[myCurrentActiveBallIndex];
	}

	/// <summary>
	/// Handles the action button for the active ball. With isVideoReward the ball is equipped
	/// whatever its state. Otherwise LOCKEDFIX does nothing, PURCHASE spends coins, and
	/// PURCHASE_REAL_MONEY starts an in-app purchase that finishes in InAppSuccess. Every other
	/// state is equipped directly at no cost. The panels are refreshed at the end in every case.
	/// </summary>
	public void UpgradeInstant(bool isVideoReward = false)
	{
		List<BallLevel> ballList = myLevels[(int)myActiveBallBrand].myLevels;
		BallLevel currentBall = ballList[myCurrentActiveBallIndex];
        if (myCurrentActiveBallIndex < ballList.Count)
        {
            if (isVideoReward)
            {
                BratazoHelper.BallPurchaseVideos(currentBall);
                myBuyParticle.SetActive(true);
				myBuyParticle.GetComponent<ParticleSystem>().Play();
				// Unequipping must run before the new ball is marked EQUIPPED, because
				// UnEquipCurrentBall demotes the first EQUIPPED ball of each brand and would
				// otherwise demote the new one.
				UnEquipCurrentBall();
				currentBall.myState = ShopLevelState.EQUIPPED;
				SetBallState(currentBall.myBall, currentBall.myState);
				myActiveBalls.SetStateOnSpecificObject(myCurrentActiveBallIndex, currentBall.myState);
				myCurrentEquippedBallMaterial = currentBall.myBallMaterial;
				RootSingleton.instance.CurrentPlayer.myStatistics.AddBallsBought();
                Save();
            }
            else
            {
                if (currentBall.myState == ShopLevelState.LOCKEDFIX)
                {

                }
                else if (currentBall.myState == ShopLevelState.PURCHASE)
                {
                    // The ball is equipped only when the coin transaction succeeds.
                    if (RootSingleton.instance.CurrentPlayer.RequestCoinTransaction(currentBall.myCoinCost))
                    {
                        BratazoHelper.BallPurchaseCoins(currentBall);

                        myBuyParticle.SetActive(true);
                        myBuyParticle.GetComponent<ParticleSystem>().Play();
                        UnEquipCurrentBall();
                        currentBall.myState = ShopLevelState.EQUIPPED;
                        SetBallState(currentBall.myBall, currentBall.myState);
                        myActiveBalls.SetStateOnSpecificObject(myCurrentActiveBallIndex, currentBall.myState);
                        myCurrentEquippedBallMaterial = currentBall.myBallMaterial;

                        RootSingleton.instance.CurrentPlayer.myStatistics.AddBallsBought();

                        Save();
                    }
                    else
                    {
                        PopUpStruct popUpStruct = new PopUpStruct();
                        popUpStruct.myScreen = PopUpScreen.PUS_NO_COINS;
                        // The popup gets the shortfall, e.g. a cost of 500 with 320 coins gives
                        // 180.
                        SerializableData.PopupMessage popup = PopupMessage.Create(currentBall.myCoinCost - RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount());
                        popUpStruct.myMessage = popup;
                        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUpStruct);
                    }
                }
                else if (currentBall.myState == ShopLevelState.PURCHASE_REAL_MONEY)
                {
                    // The product identifier is stored on the shared InAppData so InAppSuccess can
                    // report it back.
                    myInAppData.myProductIdentifier = GetProductIndentifier(currentBall.myBall);
                    // Call in-app here
                    Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_ITEM, myInAppData);
                }
                else
                {
                    // Reached for EQUIPPABLE and any other unlisted state; for an EQUIPPED ball
                    // this re-equips the same ball.
                    UnEquipCurrentBall();
                    currentBall.myState = ShopLevelState.EQUIPPED;
                    SetBallState(currentBall.myBall, currentBall.myState);
                    myActiveBalls.SetStateOnSpecificObject(myCurrentActiveBallIndex, currentBall.myState);
                    myCurrentEquippedBallMaterial = currentBall.myBallMaterial;
                    Save();
                }
            }
		}
		UpdateBars();
	}
    /// <summary>
    /// Maps a ball to its store product identifier. Listed balls get fixed names, e.g.
    /// GAZELLE_HIPPIE gives "ball_hippie", and any other ball gets its enum name in lower case.
    /// GetBallEnum holds the reverse mapping, so both switches must change together.
    /// </summary>
    private string GetProductIndentifier(Balls aBall)
    {
        string productIndentifier = "ball_hippie";

        switch(aBall)
        {
            case Balls.GAZELLE_HIPPIE:
                productIndentifier = "ball_hippie";
            break;
            case Balls.APEX_LASER:
                productIndentifier = "ball_laser";
            break;
            case Balls.OLYMP_NOUVEAU:
                productIndentifier = "ball_nouveau";
            break;
            case Balls.APEX_PENTA:
                productIndentifier = "ball_penta";
            break;
            case Balls.CLASSICA_THUNDER:
                productIndentifier = "ball_thunder";
            break;
            case Balls.AVIAN_VOLLEY:
                productIndentifier = "ball_volley";
            break;
            case Balls.GAZELLE_WAR:
                productIndentifier = "ball_war";
            break;
            case Balls.OLYMP_ZIGGURAT:
                productIndentifier = "ball_ziggurat";
            break;
            case Balls.CLASSICA_AUSTRALIA:
                productIndentifier = "ball_australia";
                break;
            case Balls.CLASSICA_BRAZIL:
                productIndentifier = "ball_brazil";
                break;
            case Balls.CLASSICA_CANADA:
                productIndentifier = "ball_canada";
                break;
            case Balls.CLASSICA_CHINA:
                productIndentifier = "ball_china";
                break;
            case Balls.CLASSICA_FRANCE:
                productIndentifier = "ball_france";
                break;
            case Balls.CLASSICA_GERMANY:
                productIndentifier = "ball_germany";
                break;
            case Balls.CLASSICA_UK:
                productIndentifier = "ball_uk";
                break;
            case Balls.CLASSICA_USA:
                productIndentifier = "ball_usa";
                break;
            case Balls.CLASSICA_SAUDIARABIA:
                productIndentifier = "ball_saudiarabia";
                break;
            case Balls.NBA_DEMARCUS_1:
                productIndentifier = "ball_demarcus1";
                break;
            case Balls.NBA_DEMARCUS_2:
                productIndentifier = "ball_demarcus2";
                break;
            case Balls.NBA_DEMARCUS_3:
                productIndentifier = "ball_demarcus3";
                break;
            case Balls.NBA_COREY_1:
                productIndentifier = "ball_corey1";
                break;
            case Balls.NBA_COREY_2:
                productIndentifier = "ball_corey2";
                break;
            case Balls.NBA_COREY_3:
                productIndentifier = "ball_corey3";
                break;
            case Balls.NBA_IMAN_1:
                productIndentifier = "ball_iman1";
                break;
            case Balls.NBA_IMAN_2:
                productIndentifier = "ball_iman2";
                break;
            case Balls.NBA_IMAN_3:
                productIndentifier = "ball_iman3";
                break;
            default:
                productIndentifier = aBall.ToString().ToLower();
                break;
        }
        return productIndentifier;
    }
    /// <summary>
    /// Reverse of GetProductIndentifier: known identifiers map to fixed balls. Anything else is
    /// upper-cased and parsed as a Balls name, which throws ArgumentException if no name matches.
    /// </summary>
    private void GetBallEnum(string aProductID, out Balls aBall)
    {
        aBall = Balls.GAZELLE_HIPPIE;
        switch(aProductID)
        {
            case "ball_hippie":
                aBall = Balls.GAZELLE_HIPPIE;
            break;
            case "ball_laser":
                aBall = Balls.APEX_LASER;
            break;
            case "ball_nouveau":
                aBall = Balls.OLYMP_NOUVEAU;
            break;
            case "ball_penta":
                aBall = Balls.APEX_PENTA;
            break;
            case "ball_thunder":
                aBall = Balls.CLASSICA_THUNDER;
            break;
            case "ball_volley":
                aBall = Balls.AVIAN_VOLLEY;
            break;
            case "ball_war":
                aBall = Balls.GAZELLE_WAR;
            break;
            case "ball_ziggurat":
                aBall = Balls.OLYMP_ZIGGURAT;
            break;
            case "ball_australia":
                aBall = Balls.CLASSICA_AUSTRALIA;
            break;
            case "ball_brazil":
                aBall = Balls.CLASSICA_BRAZIL;
            break;
            case "ball_canada":
                aBall = Balls.CLASSICA_CANADA;
            break;
            case "ball_china":
                aBall = Balls.CLASSICA_CHINA;
            break;
            case "ball_france":
                aBall = Balls.CLASSICA_FRANCE;
            break;
            case "ball_germany":
                aBall = Balls.CLASSICA_GERMANY;
            break;
            case "ball_uk":
                aBall = Balls.CLASSICA_UK;
            break;
            case "ball_usa":
                aBall = Balls.CLASSICA_USA;
            break;
            case "ball_saudiarabia":
                aBall = Balls.CLASSICA_SAUDIARABIA;
                break;
            case "ball_demarcus1":
                aBall = Balls.NBA_DEMARCUS_1;
                break;
            case "ball_demarcus2":
                aBall = Balls.NBA_DEMARCUS_2;
                break;
            case "ball_demarcus3":
                aBall = Balls.NBA_DEMARCUS_3;
                break;
            case "ball_corey1":
                aBall = Balls.NBA_COREY_1;
                break;
            case "ball_corey2":
                aBall = Balls.NBA_COREY_2;
                break;
            case "ball_corey3":
                aBall = Balls.NBA_COREY_3;
                break;
            case "ball_iman1":
                aBall = Balls.NBA_IMAN_1;
                break;
            case "ball_iman2":
                aBall = Balls.NBA_IMAN_2;
                break;
            case "ball_iman3":
                aBall = Balls.NBA_IMAN_3;
                break;
            default:
                aBall = (Balls)Enum.Parse(typeof(Balls), aProductID.ToUpper());
            break;
        }
    }

    /**
     * Called when in app purchase for the current action was a success
     */ 
    public void InAppSuccess()
    {
        // Acts on the ball at the brand and index that are current when the callback runs; the
        // product identifier is only passed on in the success message. It uses the same equip
        // order as UpgradeInstant.
        BallLevel currentBall = myLevels[(int)myActiveBallBrand].myLevels[myCurrentActiveBallIndex];
        myBuyParticle.SetActive(true);
        myBuyParticle.GetComponent<ParticleSystem>().Play();
        UnEquipCurrentBall();
        currentBall.myState = ShopLevelState.EQUIPPED;
        SetBallState(currentBall.myBall, currentBall.myState);
        myActiveBalls.SetStateOnSpecificObject(myCurrentActiveBallIndex, currentBall.myState);
        myCurrentEquippedBallMaterial = currentBall.myBallMaterial;

        RootSingleton.instance.CurrentPlayer.myStatistics.AddBallsBought();

        Save();
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_IN_APP_PURCHASE_SUCCESS, myInAppData.myProductIdentifier);

        UpdateBars();
    }
	/// <summary>
	/// Runs UpgradeInstant with isVideoReward false.
	/// </summary>
	public void Upgrade()
	{
		UpgradeInstant();
	}
	
	/// <summary>
	/// Switching brands rebuilds the carousel, selects its first ball and refreshes the panels.
	/// </summary>
	public void SetActiveBallBrand(BallBrands aBallBrand)
	{
		myActiveBallBrand = aBallBrand;
		SetupBalls();
		UpdateBars();
	}
	
	/// <summary>
	/// Turns each brand's first EQUIPPED ball into EQUIPPABLE in both myLevels and the dictionary.
	/// The carousel is updated only for the active brand, the only one it shows.
	/// </summary>
	private void UnEquipCurrentBall()
	{
		for(int i = 0; i < myLevels.Count; ++i) {
			for (int j = 0; j < myLevels[i].myLevels.Count; ++j) {
				if (myLevels[i].myLevels[j].myState == ShopLevelState.EQUIPPED) {
					BallLevel oldBall = myLevels[i].myLevels[j];
					oldBall.myState = ShopLevelState.EQUIPPABLE;
					SetBallState(oldBall.myBall, oldBall.myState);
					if (i == (int)myActiveBallBrand) {
						myActiveBalls.SetStateOnSpecificObject(j, oldBall.myState);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Puts every ball back to its state from the Awake snapshot, then rebuilds and saves the
	/// dictionary from those states, so purchases recorded only in the dictionary are dropped.
	/// </summary>
	private void Reset()
	{
		for(int i = 0; i < myLevels.Count; ++i) {
			for (int j = 0; j < myLevels[i].myLevels.Count; ++j) {
				myLevels[i].myLevels[j].myState = myDefaultLevels[i].myLevels[j].myState;
			}
		}
		
		SetupDefaultBalls();
	}
	
	
	/// <summary>
	/// Handles the four subscribed message types. UserData is cast to a type that depends on the
	/// message, so a sender passing another type causes an InvalidCastException.
	/// </summary>
	private void ReceiveMessage(EventMessage aMessage)
	{
		if (aMessage.PMMessageType == PMMessageType.PM_GUI_GYM) {
			// Only popups carrying a BallPopupMessage switch the brand and center the requested
			// ball.
			PopupMessage popupMessage = (SerializableData.PopupMessage)aMessage.UserData;
			if (popupMessage.ItemType == typeof(BallPopupMessage)) {
				BallPopupMessage ballMessage = (BallPopupMessage)(popupMessage.ValueUntyped);
				myActiveBallBrand = ballMessage.myBallBrand;
				myGymButtons[(int)myActiveBallBrand].Select();
				myActiveBalls.CenterOnSpecificObject(ballMessage.myBallIndex);
			}
		}
		else if (aMessage.PMMessageType == PMMessageType.PM_BALLSHOP_ACTIVEBALL) {
			// The new index is written onto the level that was active before the change, and only
			// then becomes the active index.
			myLevels[(int)myActiveBallBrand].myLevels[myCurrentActiveBallIndex].myCurrentIndex = (int)aMessage.UserData;
			myCurrentActiveBallIndex = (int)aMessage.UserData;
			UpdateBars();
		}
		else if (aMessage.PMMessageType == PMMessageType.PM_RESET) {
			Reset();
		}
        else if(aMessage.PMMessageType == PMMessageType.PM_RESTORE_ITEM)
        {
            // Restored purchases arrive as product identifiers and are turned back into Balls
            // values.
            CustomUtility.Log("BallShop Restore Item: " + (string)aMessage.UserData);
            Balls restoredBall;
            GetBallEnum((string)aMessage.UserData, out restoredBall);
            CustomUtility.Log("Ball enum: " + restoredBall.ToString());
            if (myBallStates.ContainsKey(restoredBall.ToString()))
            {
                ShopLevelState myState = (ShopLevelState)(int)((double)myBallStates[restoredBall.ToString()]);
                CustomUtility.Log("ShopState :" + myState.ToString());
                // Balls already owned (EQUIPPABLE or EQUIPPED) are not restored again, so the
                // bought counter is not raised twice.
                if (myState != ShopLevelState.EQUIPPABLE && myState != ShopLevelState.EQUIPPED)
                {
                    CustomUtility.Log("RESTORED Item: " + restoredBall.ToString());
                    SetBallState(restoredBall, ShopLevelState.EQUIPPABLE);
                    RootSingleton.instance.CurrentPlayer.myStatistics.AddBallsBought();

                    Save();
                }
            }
            else
            {
                CustomUtility.Log("RESTORED Item: " + restoredBall.ToString());
                // Only the dictionary is updated; myLevels picks up the new state the next time
                // LoadBallLevels runs, as in OnEnable.
                SetBallState(restoredBall, ShopLevelState.EQUIPPABLE);
                RootSingleton.instance.CurrentPlayer.myStatistics.AddBallsBought();

                Save();
            }
        }
	}
	
	/// <summary>
	/// Empty handler assigned to InAppData in Awake.
	/// </summary>
	public void Reactivate()
	{
	}
	
	/// <summary>
	/// Resizes the carousel to the active brand's ball count: 8 balls with 5 shown adds 3, 5 balls
	/// with 8 shown removes 3, and equal counts remove 0. It then repositions the grid, centers the
	/// first object and resets the index to 0. Labels, states and materials are reapplied for every
	/// slot because the same objects are reused across brands.
	/// </summary>
	private void SetupBalls()
	{
		int brandBallCount = myLevels[(int)myActiveBallBrand].myLevels.Count;
		int shownBallCount = myActiveBalls.myObjects.Count;
		int difference = brandBallCount - shownBallCount;
		if (difference > 0) {
			AddBalls(difference);
		}
		else 
		{
			RemoveBalls(Mathf.Abs(difference));
		}
		myGrid.Reposition();
		myCurrentActiveBallIndex = 0;
		myActiveBalls.CenterFirstObject();
		
		for(int i = 0; i < myLevels[(int)myActiveBallBrand].myLevels.Count; ++i) {
			if (myLevels[(int)myActiveBallBrand].myLevels[i].myLockKey != null) {
				myActiveBalls.SetLockLabelOnSpecificObject(i,myLevels[(int)myActiveBallBrand].myLevels[i].myLockKey);
			}
			myActiveBalls.SetStateOnSpecificObject(i,myLevels[(int)myActiveBallBrand].myLevels[i].myState);
            myActiveBalls.SetMaterialOnSpecificObject(i, myLevels[(int)myActiveBallBrand].myLevels[i].myBallMaterial);
		}
	}
	
	
	/// <summary>
	/// Takes balls from the pool, parents them to the grid at the local origin with the scroll
	/// scale and registers them with the carousel; the grid's Reposition in SetupBalls lays them
	/// out afterwards.
	/// </summary>
	private void AddBalls(int aCount)
	{
		for(int i = 0; i < aCount; ++i) {
			GameObject ballGo = myBallPool.Get();
			CenterOnObject centerObject = ballGo.GetComponent<CenterOnObject>();
			ballGo.transform.parent = myGridParent;
			ballGo.transform.localScale = myScrollableBallScale;
			ballGo.transform.localPosition = Vector3.zero;
			myActiveBalls.AddObject(centerObject);
		}
	}
	
	/// <summary>
	/// Removes objects from the end of the carousel and returns each one to the pool; once the
	/// carousel is empty the remaining iterations do nothing.
	/// </summary>
	private void RemoveBalls(int aCount)
	{
		for(int i = 0; i < aCount; ++i) {
			if (myActiveBalls.myObjects.Count > 0) {
				myBallPool.Unspawn(myActiveBalls.myObjects[myActiveBalls.myObjects.Count - 1].gameObject);
				myActiveBalls.myObjects.RemoveAt(myActiveBalls.myObjects.Count - 1);
			}
		}
	}
	
	
	
	/// <summary>
	/// Init callback given to the pool: it links each ball's CenterOnObject to the carousel and
	/// drag panel and keeps the ball under this manager until AddBalls moves it into the grid.
	/// </summary>
	private void BallInitCallback(GameObject aGameObject) {
		CenterOnObject centerObject = aGameObject.GetComponent<CenterOnObject>();
		centerObject.myClosestObjManager = myActiveBalls;
		centerObject.dragPanel = myDraggablePanel;
		aGameObject.transform.parent = transform;
	}

}
