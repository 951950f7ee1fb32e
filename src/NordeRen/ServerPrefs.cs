/*
 * Keeps one process-wide dictionary of typed settings in memory and persists it as a single JSON
 * string under one PlayerPrefs key. Setters only change memory, and nothing is written until Save
 * is called. Load replaces the whole dictionary when the stored text decodes to one. Getters
 * return the caller's default when a key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NordeRen
{
	public class ServerPrefs : MonoBehaviour
	{
		private static Dictionary<string, object> myData = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return myData.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			myData[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			if (HasKey(key))
			{
				return Convert.ToInt32(myData[key]);
			}
			return defaultValue;
		}

		public static void SetBool(string key, bool value)
		{
			// Bools are stored as the ints 1 or 0, so GetInt can read them too; any stored value
			// other than 1 reads back as false in GetBool.
			myData[key] = ((!value) ? 0 : 1);
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			if (HasKey(key))
			{
				return Convert.ToInt32(myData[key]) == 1;
			}
			return defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			// Floats are boxed as double, and GetFloat unboxes them as double before narrowing,
			// because an unboxing cast must name the exact boxed type.
			myData[key] = (double)value;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			if (HasKey(key))
			{
				return (float)(double)myData[key];
			}
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			myData[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			if (HasKey(key))
			{
				return (string)myData[key];
			}
			return defaultValue;
		}

		public static void SetDictionary(string key, Dictionary<string, object> value)
		{
			myData[key] = value;
		}

		public static Dictionary<string, object> GetDictionary(string key)
		{
			if (HasKey(key))
			{
				return (Dictionary<string, object>)myData[key];
			}
			return null;
		}

		public static void DeleteKey(string key)
		{
			if (HasKey(key))
			{
				myData.Remove(key);
			}
		}

		public static void DeleteAll()
		{
			myData.Clear();
		}

		public static string GetJson()
		{
			return myData.toJson();
		}

		public static void Save()
		{
			PlayerPrefs.SetString("ServerPrefs", myData.toJson());
			PlayerPrefs.Save();
		}

		public static void Load()
		{
			Dictionary<string, object> dictionary = (Dictionary<string, object>)PelvoViaNew.jsonDecode(PlayerPrefs.GetString("ServerPrefs"));
			// When decoding yields null, the current in-memory data is kept instead of being
			// wiped.
			if (dictionary != null)
			{
				myData = dictionary;
			}
		}
	}
}
