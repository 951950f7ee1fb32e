/*
 * Extension methods that send lists and dictionaries to PelvoViaNew.jsonEncode and strings to
 * jsonDecode. The decode helpers use "as", so a result of another type comes back as null instead
 * of throwing.
 */
using System.Collections;
using System.Collections.Generic;

public static class PelvoViaNewExtensions
{
	public static string toJson(this IList list)
	{
		return PelvoViaNew.jsonEncode(list);
	}

	public static string toJson(this IDictionary dictionary)
	{
		return PelvoViaNew.jsonEncode(dictionary);
	}

	public static List<object> listFromJson(this string json)
	{
		return PelvoViaNew.jsonDecode(json) as List<object>;
	}

	public static Dictionary<string, object> dictionaryFromJson(this string json)
	{
		return PelvoViaNew.jsonDecode(json) as Dictionary<string, object>;
	}

	public static Dictionary<int, object> dictionaryFromJsonInt(this string json)
	{
		return PelvoViaNew.jsonDecode(json) as Dictionary<int, object>;
	}
}
