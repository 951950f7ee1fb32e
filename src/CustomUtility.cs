/*
 * Small shared helpers: log lines, Unix time stamps, number and name formatting for labels, MD5
 * and Base64 of UTF-8 text, HTML entity decoding, the per-device camera field-of-view offset, and
 * the update check against the store version the backend last reported (PlayerPrefs
 * "StoreVersion").
 */
using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CustomUtility
{
	/// <summary>
	/// Seconds in one day; compared with differences of GetTimeStamp values.
	/// </summary>
	public static int DAY = 86400;

	/// <summary>
	/// The currency word written after coin amounts.
	/// </summary>
	public static string Coin = "Coins";

	/// <summary>
	/// Field-of-view offset added to the game camera for the running device; none on this host.
	/// </summary>
	public static float CurrentFOV = 0f;

	public static void Log(string aText)
	{
		Debug.Log(aText);
	}

	public static void ErrorLog(string aText)
	{
		Debug.LogError(aText);
	}

	/// <summary>
	/// The current Unix time in whole seconds.
	/// </summary>
	public static int GetTimeStamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Writes the number with its thousands separated by spaces: 12345 becomes "12 345".
	/// </summary>
	public static string IntToSpacedString(int aNumber)
	{
		string digits = Math.Abs((long)aNumber).ToString(CultureInfo.InvariantCulture);
		return (aNumber < 0 ? "-" : string.Empty) + SpaceDigits(digits);
	}

	/// <summary>
	/// The same spacing for a label that already holds a number as text; text that is not a
	/// whole number is returned unchanged.
	/// </summary>
	public static string SpaceLabel(string aLabel)
	{
		if (string.IsNullOrEmpty(aLabel))
		{
			return aLabel;
		}
		string sign = string.Empty;
		string digits = aLabel.Trim();
		if (digits.StartsWith("-"))
		{
			sign = "-";
			digits = digits.Substring(1);
		}
		if (digits.Length == 0)
		{
			return aLabel;
		}
		for (int i = 0; i < digits.Length; i++)
		{
			if (!char.IsDigit(digits[i]))
			{
				return aLabel;
			}
		}
		return sign + SpaceDigits(digits);
	}

	private static string SpaceDigits(string someDigits)
	{
		StringBuilder builder = new StringBuilder(someDigits.Length + someDigits.Length / 3);
		for (int i = 0; i < someDigits.Length; i++)
		{
			// A space goes before every digit that starts a group of three counted from the right.
			if (i > 0 && (someDigits.Length - i) % 3 == 0)
			{
				builder.Append(' ');
			}
			builder.Append(someDigits[i]);
		}
		return builder.ToString();
	}

	/// <summary>
	/// The first name of a full name: the first word, or the text itself when it has none.
	/// </summary>
	public static string SplitName(string aName)
	{
		if (string.IsNullOrEmpty(aName))
		{
			return aName;
		}
		string[] parts = aName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		return parts.Length > 0 ? parts[0] : aName;
	}

	/// <summary>
	/// The MD5 digest of the UTF-8 text as 32 lower-case hex digits.
	/// </summary>
	public static string Md5Sum(string aText)
	{
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(aText ?? string.Empty));
		}
		StringBuilder builder = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
		{
			builder.Append(hash[i].ToString("x2", CultureInfo.InvariantCulture));
		}
		return builder.ToString();
	}

	public static string Base64Encode(string aText)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(aText ?? string.Empty));
	}

	public static string Base64Decode(string aBase64Text)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(aBase64Text ?? string.Empty));
	}

	/// <summary>
	/// Turns HTML character references ("&amp;", "&#39;", ...) back into the characters.
	/// </summary>
	public static string DecodeHtmlChars(string aText)
	{
		return WebUtility.HtmlDecode(aText);
	}

	/// <summary>
	/// True when the store version the backend last reported is newer than this build.
	/// Versions are compared part by part as numbers ("1.10" is newer than "1.9"); with no
	/// reported version, or one that is not a dotted number, there is no update.
	/// </summary>
	public static bool CheckIfThereIsAUpdate()
	{
		string storeVersion = PlayerPrefs.GetString("StoreVersion", string.Empty);
		int[] store = ParseVersion(storeVersion);
		int[] current = ParseVersion(CurrentBundleVersion.version);
		if (store == null || current == null)
		{
			return false;
		}
		int length = Math.Max(store.Length, current.Length);
		for (int i = 0; i < length; i++)
		{
			int storePart = i < store.Length ? store[i] : 0;
			int currentPart = i < current.Length ? current[i] : 0;
			if (storePart != currentPart)
			{
				return storePart > currentPart;
			}
		}
		return false;
	}

	private static int[] ParseVersion(string aVersion)
	{
		if (string.IsNullOrEmpty(aVersion))
		{
			return null;
		}
		string[] parts = aVersion.Trim().Split('.');
		int[] numbers = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
			{
				return null;
			}
		}
		return numbers;
	}
}
