/*
 * The player's own save: one process-wide dictionary of typed values in memory, persisted as a
 * single JSON string in PlayerPrefs under the key held in PlayerPrefs "CurrentAccountID" (default
 * "0"). It is loaded on first use. Setters only change memory, and nothing is written until Save
 * is called. Getters return the caller's default when a key is absent. Bools are stored as the
 * ints 1 or 0, and numbers that come back from JSON are doubles, so numeric getters read through
 * Convert. The whole dictionary also travels to and from the game backend as JSON (GetJson,
 * LoadServerData), and other players' saves come back in the same shape (GetUserData); holders
 * of values read from the save hear of a loaded server copy through ServerDataLoaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace NordeRen
{
	public static class UserPrefs
	{
		private static Dictionary<string, object> myData = null;

		/// <summary>
		/// Raised after LoadServerData has replaced the save, for objects that keep values read
		/// from it.
		/// </summary>
		public static event Action ServerDataLoaded;

		private static Dictionary<string, object> Data
		{
			get
			{
				if (myData == null)
				{
					Load();
				}
				return myData;
			}
		}

		/// <summary>
		/// The PlayerPrefs key the save is kept under: the current account's id.
		/// </summary>
		private static string AccountKey
		{
			get { return PlayerPrefs.GetString("CurrentAccountID", "0"); }
		}

		public static bool HasKey(string key)
		{
			return Data.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			Data[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			if (HasKey(key))
			{
				return Convert.ToInt32(Data[key], CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		public static void SetBool(string key, bool value)
		{
			// Bools are stored as the ints 1 or 0, so GetInt can read them too; any stored value
			// other than 1 reads back as false in GetBool.
			Data[key] = ((!value) ? 0 : 1);
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			if (HasKey(key))
			{
				return Convert.ToInt32(Data[key], CultureInfo.InvariantCulture) == 1;
			}
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Data[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			if (HasKey(key))
			{
				object value = Data[key];
				if (value == null || value is string)
				{
					return (string)value;
				}
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		public static void SetDictionary(string key, Dictionary<string, object> value)
		{
			Data[key] = value;
		}

		/// <summary>
		/// The stored dictionary itself (changes to it are saved with the next Save), or null when
		/// the key is absent or holds something else.
		/// </summary>
		public static Dictionary<string, object> GetDictionary(string key)
		{
			if (HasKey(key))
			{
				return Data[key] as Dictionary<string, object>;
			}
			return null;
		}

		public static void SetListDictionary(string key, List<Dictionary<string, object>> value)
		{
			// Kept as a list of objects, the shape a loaded save has, so GetList reads both alike.
			// The list is copied; its dictionaries are shared with the caller.
			Data[key] = (value == null) ? null : new List<object>(value);
		}

		/// <summary>
		/// The stored list, or null when the key is absent or holds something else.
		/// </summary>
		public static List<object> GetList(string key)
		{
			if (HasKey(key))
			{
				return Data[key] as List<object>;
			}
			return null;
		}

		public static void DeleteAll()
		{
			Data.Clear();
		}

		/// <summary>
		/// The whole save as JSON text.
		/// </summary>
		public static string GetJson()
		{
			return PelvoViaNew.jsonEncode(Data);
		}

		/// <summary>
		/// The save as another player would receive it from the server: a fresh copy decoded from
		/// the JSON text, so numbers are doubles and changes to it do not touch the save.
		/// </summary>
		public static Dictionary<string, object> GetUserData()
		{
			return PelvoViaNew.jsonDecode(GetJson()) as Dictionary<string, object>;
		}

		/// <summary>
		/// Replaces the whole save with the server's copy and writes it to PlayerPrefs. Text that
		/// does not decode to a JSON object is logged and leaves the save unchanged.
		/// </summary>
		public static void LoadServerData(string json)
		{
			Dictionary<string, object> dictionary = PelvoViaNew.jsonDecode(json) as Dictionary<string, object>;
			if (dictionary == null)
			{
				CustomUtility.ErrorLog("UserPrefs: server data is not a JSON object, save kept");
				return;
			}
			myData = dictionary;
			Save();

			Action handler = ServerDataLoaded;
			if (handler != null)
			{
				handler();
			}
		}

		public static void Save()
		{
			PlayerPrefs.SetString(AccountKey, PelvoViaNew.jsonEncode(Data));
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Reads the current account's save from PlayerPrefs. Nothing stored, or text that does
		/// not decode to a JSON object, gives an empty save when none is loaded yet and otherwise
		/// keeps the data in memory.
		/// </summary>
		public static void Load()
		{
			Dictionary<string, object> dictionary = PelvoViaNew.jsonDecode(PlayerPrefs.GetString(AccountKey, string.Empty)) as Dictionary<string, object>;
			if (dictionary != null)
			{
				myData = dictionary;
			}
			else if (myData == null)
			{
				myData = new Dictionary<string, object>();
			}
		}
	}
}
