/*
 * Fills an NBA player's video screen from one NBAPlayerData: the profile labels, the picture
 * material, and three video slots, each pairing a watch button given the file name with a buy
 * button given the purchase request.
 */
using UnityEngine;

public class NBAVideoScreenHandler : MonoBehaviour
{
	/// <summary>
	/// Each label, the mesh and all six buttons must be assigned, since none is null-checked; slot
	/// numbers match across titles, files and purchases.
	/// </summary>
	public void SetupWithPlayerData(NBAPlayerData aPlayerData)
	{
		this.myPlayerNameLabel.text = aPlayerData.myPlayerName;
		this.myPlayerAgeLabel.text = aPlayerData.myPlayerAge;
		this.myPlayerWeightLabel.text = aPlayerData.myPlayerWeight;
		this.myPlayerHeightLabel.text = aPlayerData.myPlayerHeight;
		this.myPlayerExperienceLabel.text = aPlayerData.myPlayerExperience;
		this.myPlayerCollegeLabel.text = aPlayerData.myPlayerCollege;
		this.myVideoTitle1Label.text = aPlayerData.myVideoTitle1;
		this.myVideoTitle2Label.text = aPlayerData.myVideoTitle2;
		this.myVideoTitle3Label.text = aPlayerData.myVideoTitle3;
		this.myProfileMesh.material = aPlayerData.myProfileMaterial;
		this.myWatchVideo1Button.SetVideoFileName(aPlayerData.myVideo1FileName);
		this.myWatchVideo2Button.SetVideoFileName(aPlayerData.myVideo2FileName);
		this.myWatchVideo3Button.SetVideoFileName(aPlayerData.myVideo3FileName);
		// Each buy button gets its slot's InAppData: the product id, the success action and the
		// action that re-enables the button.
		this.myBuyVideo1Button.SetInAppData(aPlayerData.myVideo1InAppData);
		this.myBuyVideo2Button.SetInAppData(aPlayerData.myVideo2InAppData);
		this.myBuyVideo3Button.SetInAppData(aPlayerData.myVideo3InAppData);
	}

	public UILabel myPlayerNameLabel;

	public UILabel myPlayerAgeLabel;

	public UILabel myPlayerWeightLabel;

	public UILabel myPlayerHeightLabel;

	public UILabel myPlayerExperienceLabel;

	public UILabel myPlayerCollegeLabel;

	public UILabel myVideoTitle1Label;

	public UILabel myVideoTitle2Label;

	public UILabel myVideoTitle3Label;

	public MeshRenderer myProfileMesh;

	public GUI_NBA_Watch_Video myWatchVideo1Button;

	public GUI_NBA_Watch_Video myWatchVideo2Button;

	public GUI_NBA_Watch_Video myWatchVideo3Button;

	public GUI_PM_NBA_Buy_Video_Button myBuyVideo1Button;

	public GUI_PM_NBA_Buy_Video_Button myBuyVideo2Button;

	public GUI_PM_NBA_Buy_Video_Button myBuyVideo3Button;
}
