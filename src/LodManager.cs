using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class LodManager 
{
	public static LodLevel myLodLevel;

	public LodManager()
	{
	}
	
	public static bool Init()
	{
		bool hasSavedLevel = PlayerPrefs.HasKey("LodLevel");
		if (hasSavedLevel)
		{
			myLodLevel = (LodLevel)PlayerPrefs.GetInt("LodLevel", 0);
			UpdateLod();
			return false;
		}
		return true;
	}

	
	public static void LowerLod()
	{
		myLodLevel++;
		UpdateLod();
	}
	
	static void UpdateLod()
	{
		if (myLodLevel >= LodLevel.MIN)
		{
			QualitySettings.SetQualityLevel(0);
		}
		else if (myLodLevel == LodLevel.MAX)
		{
			QualitySettings.SetQualityLevel(2);
		}
		else 
		{
			QualitySettings.SetQualityLevel(1);
		}
		
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_LOD_CHANGED);
	}
}
