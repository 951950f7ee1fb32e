/*
 * Shows the spins left, read from the lottery manager this component registers itself with on
 * waking.
 */
using UnityEngine;

public class MiniGame_Spinner : MonoBehaviour
{
    public UILabel myNrSpinsLabel;

    void Awake()
    {
        RootSingleton.instance.myLotteryManager.MiniGame_Spinner = this;
    }

    public void Reset()
    {
        myNrSpinsLabel.text = RootSingleton.instance.myLotteryManager.NrSpinsLeft().ToString();
    }
}
