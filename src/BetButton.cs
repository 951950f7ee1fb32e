/*
 * One of a set of bet buttons: a click calls ChallengeSetup.ResetButtons, pushes this button's
 * amount into ChallengeSetup, then locks the button in its pressed color with the collider off
 * until ReInit, which also runs on each OnEnable.
 */
using UnityEngine;

public class BetButton : MonoBehaviour 
{
	public ChallengeSetup myChallengeSetup;
	public UILabel myCoinLabel;
	public bool myIsAllIn;
	
	private bool myIsWatingForInapp;
	private int myAmount = 50000;
	private BoxCollider myCollider;
	private UIButtonColor myButtonColor;
	private UIWidget myWidget;
	
	public void SetAmount(int anAmount)
	{
		myAmount = anAmount;
		// An all-in button keeps its own label text; only the stored amount changes.
		if (myIsAllIn == false)
		{
			myCoinLabel.text = CustomUtility.IntToSpacedString(anAmount);
		}
	}
	
	void Awake()
	{
		myCollider = GetComponent<BoxCollider>();
		myButtonColor = GetComponent<UIButtonColor>();
		myWidget = myButtonColor.tweenTarget.GetComponent<UIWidget>();
	}
	
	public void ReInit()
	{
		myWidget.color = myButtonColor.defaultColor;
		myButtonColor.enabled = true;
		myCollider.enabled = true;
	}
	
	public void Active()
	{
		myButtonColor.enabled = false;
		myCollider.enabled = false;
		myWidget.color = myButtonColor.pressed;
	}
	
	void OnEnable()
	{
		ReInit();
	}
	
	void OnClick()
	{
		int currentCoinAmount = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
		
		myChallengeSetup.ResetButtons();
		myChallengeSetup.SetAmount(myAmount);
		Active();
	}
	
	/// <summary>
	/// Same steps as a click, for selecting this bet from code.
	/// </summary>
	public void MakeActive()
	{
		myChallengeSetup.ResetButtons();
		myChallengeSetup.SetAmount(myAmount);
		Active();
	}
}
