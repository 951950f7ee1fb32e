/*
 * Seeds server preferences with default values configured in groups: Init walks every entry,
 * writes its int, string or float default only where the key is absent, then saves once.
 */
using UnityEngine;
using VP_InGame;
using System.Collections.Generic;

[System.Serializable]
public class ServerPrefsSetupData
{
	public string myKey;
	
	[HideInInspector]
	public int myPopupIndex;
	public int myInt = -1;
	public string myString ="NULL";
	public float myFloat = -1;
}

[System.Serializable]
public class ServerGroupData
{
	public string myName;
	public List<ServerPrefsSetupData> myList;
}

public class ServerPrefsSetup : MonoBehaviour {
	
	public List<ServerGroupData> myList;
		
	public void Init()
	{
		for (int i = 0; i < myList.Count; i++)
		{
			for (int j = 0; j < myList[i].myList.Count; j++)
			{
				ServerPrefsSetupData lTempSetup = myList[i].myList[j];
				
				if (lTempSetup.myPopupIndex == 0)
				{
					CheckServerPref(lTempSetup.myKey, lTempSetup.myInt);
				}
				else if (lTempSetup.myPopupIndex == 1)
				{
					CheckServerPref(lTempSetup.myKey, lTempSetup.myString);
				}
				else //2
				{
					CheckServerPref(lTempSetup.myKey, lTempSetup.myFloat);
				}	
			}
		}
		
		// A single save after all entries commits every default together.
		NordeRen.ServerPrefs.Save();	
	}
	
	/// <summary>
	/// Existing keys are never overwritten, so running Init again keeps stored values.
	/// </summary>
	void CheckServerPref(string aKey, int aValue)
	{
		if (NordeRen.ServerPrefs.HasKey(aKey) == false)
		{
			NordeRen.ServerPrefs.SetInt(aKey, aValue);
		}
	}
	
	void CheckServerPref(string aKey, string aValue)
	{
		if (NordeRen.ServerPrefs.HasKey(aKey) == false)
		{
			NordeRen.ServerPrefs.SetString(aKey, aValue);
		}
	}
	
	void CheckServerPref(string aKey, float aValue)
	{
		if (NordeRen.ServerPrefs.HasKey(aKey) == false)
		{
			NordeRen.ServerPrefs.SetFloat(aKey, aValue);
		}		
	}
}
