/*
 * Clicking this button makes its brand the shop's active ball brand.
 */
using UnityEngine;
using SerializableData;

public class GUI_BallShop_Button : MonoBehaviour
{
    public BallBrands myBallBrand;
    public BallShopManager myBallShop;

    void OnClick()
    {
        Select();
    }

    /// <summary>
    /// Can also be called directly, without a click.
    /// </summary>
    public void Select()
    {
        myBallShop.SetActiveBallBrand(myBallBrand);
    }
}
