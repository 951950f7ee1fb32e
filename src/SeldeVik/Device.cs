using System;
using System.Collections.Generic;

namespace SeldeVik
{
	public static class Device
	{
		// The device's time zone; "offset" is its current offset from UTC in seconds.
		public static Dictionary<string, object> getTzDict()
		{
			Dictionary<string, object> tz = new Dictionary<string, object>();
			tz["offset"] = (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
			return tz;
		}
	}
}
