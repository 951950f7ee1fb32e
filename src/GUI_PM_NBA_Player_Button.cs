using System;
using UnityEngine;

public class GUI_PM_NBA_Player_Button : MonoBehaviour
{
	private void Awake()
	{
		this.myPlayerData.myPlayerName = this.myPlayerName;
		// Each info line is a localized template with one token replaced. For example, a template
		// "Age: _AGE_" with myPlayerAge "24" gives "Age: 24".
		this.myPlayerData.myPlayerAge = Language.Get("PLAYER_INFO_AGE").Replace("_AGE_", this.myPlayerAge);
		this.myPlayerData.myPlayerCollege = Language.Get("PLAYER_INFO_COLLEGE").Replace("_NAME_", this.myPlayerCollege);
		this.myPlayerData.myPlayerExperience = Language.Get("PLAYER_INFO_EXPERIENCE").Replace("_VAL_", this.myPlayerExperience);
		this.myPlayerData.myPlayerWeight = Language.Get("PLAYER_INFO_WEIGHT").Replace("_WEIGHT_", this.myPlayerWeight);
		this.myPlayerData.myPlayerHeight = Language.Get("PLAYER_INFO_HEIGHT").Replace("_HEIGHT_", this.myPlayerHeight);
		this.myPlayerData.myVideoTitle1 = this.myVideoTitle1;
		this.myPlayerData.myVideoTitle2 = this.myVideoTitle2;
		this.myPlayerData.myVideoTitle3 = this.myVideoTitle3;
		this.myPlayerData.myVideo1FileName = this.myVideo1FileName;
		this.myPlayerData.myVideo2FileName = this.myVideo2FileName;
		this.myPlayerData.myVideo3FileName = this.myVideo3FileName;
		this.myPlayerData.myVideoPreviewTextureName = this.myVideoPreviewTextureName;
		// Each video gets a new purchase record that holds only its product id. No callbacks are
		// set here.
		this.myPlayerData.myVideo1InAppData = new InAppData();
		this.myPlayerData.myVideo1InAppData.myProductIdentifier = this.myVideo1ProductId;
		this.myPlayerData.myVideo2InAppData = new InAppData();
		this.myPlayerData.myVideo2InAppData.myProductIdentifier = this.myVideo2ProductId;
		this.myPlayerData.myVideo3InAppData = new InAppData();
		this.myPlayerData.myVideo3InAppData.myProductIdentifier = this.myVideo3ProductId;
	}

	private void OnEnable()
	{
		// The material is read on each enable rather than once in Awake, so a material set while
		// the object was disabled is picked up.
		this.myPlayerData.myProfileMaterial = this.myProfileMesh.material;
	}

	private void OnDisable()
	{
	}

	private void OnClick()
	{
		// Every click passes the same data object that Awake filled.
		this.myVideoScreenHandler.SetupWithPlayerData(this.myPlayerData);
	}

	private NBAPlayerData myPlayerData;

	public string myPlayerName;

	public string myPlayerAge;

	public string myPlayerWeight;

	public string myPlayerHeight;

	public string myPlayerExperience;

	public string myPlayerCollege;

	public string myVideoTitle1;

	public string myVideoTitle2;

	public string myVideoTitle3;

	public string myProfileTextureName;

	public string myVideoPreviewTextureName;

	public string myVideo1ProductId;

	public string myVideo2ProductId;

	public string myVideo3ProductId;

	public string myVideo1FileName;

	public string myVideo2FileName;

	public string myVideo3FileName;

	public NBAVideoScreenHandler myVideoScreenHandler;

	public MeshRenderer myProfileMesh;
}
