using UnityEngine;

namespace SeldeVik
{
	// The SDK's own stored values, kept in the application's PlayerPrefs.
	public static class BratazoPlayerPrefs
	{
		public static string GetString(string key)
		{
			return PlayerPrefs.GetString(key);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public static void Flush()
		{
			PlayerPrefs.Save();
		}
	}
}
