/*
 * A Facebook share kept until the player has logged in with Facebook
 * (FacebookOrganizer.PreShareToFacebook, posted by PostShareToFacebook). A struct, so the
 * organizer's field holds one without being created.
 */
using System.Collections.Generic;

public struct FB_Share_Data
{
	public string myDescription;
	public string myCaption;
	public string myName;
	public string myReference;
	public Dictionary<string, object> myDic;
	public bool isBratazo;
}
