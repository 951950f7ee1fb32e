/*
 * Lets the player type a custom bet on a numeric touch keyboard, polls it each frame and sends the
 * clamped result to ChallengeSetup.
 */
using UnityEngine;

public class CustomBetButton : MonoBehaviour 
{
	private TouchScreenKeyboard keyboard;
	public ChallengeSetup myChallengeSetup;

	private void OnClick()
	{
		keyboard = TouchScreenKeyboard.Open(myChallengeSetup.CurrentAmount(), TouchScreenKeyboardType.NumberPad);		
	}

	private void Update()
	{
		if(keyboard != null)
		{
			if(keyboard.done)
			{
				if(!keyboard.wasCanceled)
				{
					int newBet = 0;

					if(int.TryParse(keyboard.text, out newBet))
	        		{
						int currentCoins = RootSingleton.instance.CurrentPlayer.GetCurrentCoinAmount();
						// With no coins the cap becomes 25, so the bet still lands on the minimum.
						// Example: with 100 coins, 500 becomes 100 and 10 becomes 25.
						currentCoins = currentCoins <= 0 ? 25 : currentCoins;
						int minPossibleBet = 25;
						if(newBet > currentCoins)
						{
							newBet = currentCoins;
						}
						else if(newBet < minPossibleBet)
						{
							newBet = minPossibleBet;
						}
						myChallengeSetup.ResetButtons();
						myChallengeSetup.SetAmount(newBet);

					}


				}

				// Cleared whether the input was accepted, cancelled or not a number, so one
				// keyboard is handled once.
				keyboard = null;
			}
		}
	}
}
