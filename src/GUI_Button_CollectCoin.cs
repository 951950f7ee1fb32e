/*
 * On click, adds the configured coin count, 25 by default, to the current player.
 */
using UnityEngine;

public class GUI_Button_CollectCoin : MonoBehaviour
{
    public int myCoins = 25;
    
    private void OnClick()
    {
        RootSingleton.instance.CurrentPlayer.AddCoins( myCoins, false );
    }
}
