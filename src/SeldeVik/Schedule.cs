using System.Collections.Generic;

namespace SeldeVik
{
	// The content scheduled for the app: packages by kind ("bratazoAssets" holds the rules).
	public class Schedule : BratazoObject
	{
		public Dictionary<string, List<Package>> content;
	}

	// A content package; its files are served under BratazoServer + "/assets/" + packageId + "/".
	public class Package : BratazoObject
	{
		public string packageId;
	}
}
