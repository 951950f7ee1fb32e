/*
 * Shows a badge counting pending shop items: the BallShopNotification flag from PlayerPrefs plus
 * remaining lottery spins and scratchers, rechecked on Start and on each enable.
 */
using UnityEngine;

public class ShopNotification : MonoBehaviour {
	public GameObject myObject;
	public UILabel myLabel;

	void Start () {
		Check();
	}

	void Check () {
		int aShowItem = PlayerPrefs.GetInt("BallShopNotification", 0);
		int aLotterySpinsLeft = RootSingleton.instance.myLotteryManager.NrSpinsLeft();
		int aScratchersLeft = RootSingleton.instance.myLotteryManager.NrScratchersLeft();
		bool aShowBalls = aShowItem == 1;
		bool aShowLottery = RootSingleton.instance.myLotteryManager.NrSpinsLeft() >= 1;
		bool aShowScratch = RootSingleton.instance.myLotteryManager.NrScratchersLeft() >= 1;
		// Flag 1, 2 spins and 0 scratchers show 3; the badge stays visible while any of the three
		// is present.
		int aTotalNotifications = ((aShowItem+aLotterySpinsLeft)+aScratchersLeft);
		myLabel.text = aTotalNotifications.ToString();

		if (aShowBalls || aShowLottery || aShowScratch) {
			myObject.SetActive(true);
		} else {
			myObject.SetActive(false);
		}
	}

	void OnEnable () {
		Check();
	}

	void Update () {
	
	}
}
