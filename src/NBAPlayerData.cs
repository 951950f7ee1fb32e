/*
 * Profile record for one player, holding name, age, weight, height, experience and college as
 * strings, three video slots that each have a title, a file name and an InAppData, a preview
 * texture name and a profile Material.
 */
using UnityEngine;

public struct NBAPlayerData
{
	public string myPlayerName;

	public string myPlayerAge;

	public string myPlayerWeight;

	public string myPlayerHeight;

	public string myPlayerExperience;

	public string myPlayerCollege;

	public string myVideoTitle1;

	public string myVideoTitle2;

	public string myVideoTitle3;

	public string myVideo1FileName;

	public string myVideo2FileName;

	public string myVideo3FileName;

	public string myVideoPreviewTextureName;

	public Material myProfileMaterial;

	public InAppData myVideo1InAppData;

	public InAppData myVideo2InAppData;

	public InAppData myVideo3InAppData;
}
