/*
 * Shows how many scratchers are left, read from the lottery manager, which this component
 * registers itself with on waking.
 */
using UnityEngine;

public class MiniGame_Scratchers : MonoBehaviour
{
    public UILabel myNrScratchersLabel;

    void Awake()
    {
        RootSingleton.instance.myLotteryManager.MiniGame_Scratchers = this;
    }

    public void Reset()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        myNrScratchersLabel.text = RootSingleton.instance.myLotteryManager.NrScratchersLeft().ToString();
    }
}
