/*
 * Fills the entry-fee label from MatchData each time this panel becomes enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventInfo : MonoBehaviour 
{
	public UILabel myEntryFee;
	public List<UILabel> myWinnings;
	
	private void OnEnable()
	{
		int first, second, third;
		MatchData.GetWinnings(out first, out second, out third);
		
		myEntryFee.text = MatchData.myEntryFee.ToString();
	}
}
