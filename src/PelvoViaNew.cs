/*
 * JSON text codec for the game's own data (saves, server prefs, backend replies). Decoding gives
 * Dictionary<string, object> for objects, List<object> for arrays, double for every number,
 * string, bool and null; empty or malformed text (including anything after the value) gives
 * null instead of throwing. Encoding takes dictionaries with string keys, lists, strings, bools,
 * numbers and null; any other value is written as its ToString text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class PelvoViaNew
{
	public static object jsonDecode(string aJson)
	{
		if (string.IsNullOrEmpty(aJson))
		{
			return null;
		}
		Parser parser = new Parser(aJson);
		try
		{
			object value = parser.ParseValue();
			parser.SkipWhitespace();
			if (!parser.AtEnd)
			{
				return null;
			}
			return value;
		}
		catch (FormatException)
		{
			return null;
		}
	}

	public static string jsonEncode(object aValue)
	{
		StringBuilder builder = new StringBuilder();
		EncodeValue(aValue, builder);
		return builder.ToString();
	}

	/// <summary>
	/// Type tests run in order, so a value that is both IDictionary and IList is written as an
	/// object, and bool is caught before the numeric branches. For example, float.NaN goes to
	/// EncodeReal and comes out as null, and 3 (int) gives 3.
	/// </summary>
	private static void EncodeValue(object aValue, StringBuilder aBuilder)
	{
		if (aValue == null)
		{
			aBuilder.Append("null");
		}
		else if (aValue is string)
		{
			EncodeString((string)aValue, aBuilder);
		}
		else if (aValue is bool)
		{
			aBuilder.Append((bool)aValue ? "true" : "false");
		}
		else if (aValue is IDictionary)
		{
			EncodeObject((IDictionary)aValue, aBuilder);
		}
		else if (aValue is IList)
		{
			EncodeArray((IList)aValue, aBuilder);
		}
		else if (aValue is char)
		{
			EncodeString(aValue.ToString(), aBuilder);
		}
		else if (aValue is float)
		{
			// The float is formatted as a float, so 0.1f writes 0.1 and not the longer digits its
			// widening to double would show; the double argument is used only for the NaN and
			// infinity test.
			EncodeReal((float)aValue, ((float)aValue).ToString("R", CultureInfo.InvariantCulture), aBuilder);
		}
		else if (aValue is double)
		{
			EncodeReal((double)aValue, ((double)aValue).ToString("R", CultureInfo.InvariantCulture), aBuilder);
		}
		else if (aValue is decimal)
		{
			aBuilder.Append(((decimal)aValue).ToString(CultureInfo.InvariantCulture));
		}
		else if (aValue is int || aValue is long || aValue is short || aValue is sbyte
			|| aValue is uint || aValue is ulong || aValue is ushort || aValue is byte)
		{
			// Invariant culture keeps the output free of locale group separators and minus signs.
			aBuilder.Append(Convert.ToString(aValue, CultureInfo.InvariantCulture));
		}
		else
		{
			// Anything else, such as an enum, is written as its ToString text in quotes.
			EncodeString(aValue.ToString(), aBuilder);
		}
	}

	private static void EncodeReal(double aValue, string aText, StringBuilder aBuilder)
	{
		// JSON has no NaN or infinity.
		if (double.IsNaN(aValue) || double.IsInfinity(aValue))
		{
			aBuilder.Append("null");
		}
		else
		{
			aBuilder.Append(aText);
		}
	}

	private static void EncodeObject(IDictionary anObject, StringBuilder aBuilder)
	{
		// Puts a comma before every entry except the first. Keys go through Convert.ToString, so
		// an int key 5 is written as "5".
		bool first = true;
		aBuilder.Append('{');
		foreach (DictionaryEntry entry in anObject)
		{
			if (!first)
			{
				aBuilder.Append(',');
			}
			EncodeString(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), aBuilder);
			aBuilder.Append(':');
			EncodeValue(entry.Value, aBuilder);
			first = false;
		}
		aBuilder.Append('}');
	}

	private static void EncodeArray(IList anArray, StringBuilder aBuilder)
	{
		aBuilder.Append('[');
		for (int i = 0; i < anArray.Count; i++)
		{
			if (i > 0)
			{
				aBuilder.Append(',');
			}
			EncodeValue(anArray[i], aBuilder);
		}
		aBuilder.Append(']');
	}

	private static void EncodeString(string aText, StringBuilder aBuilder)
	{
		aBuilder.Append('"');
		foreach (char c in aText)
		{
			switch (c)
			{
			case '"': aBuilder.Append("\\\""); break;
			case '\\': aBuilder.Append("\\\\"); break;
			case '\b': aBuilder.Append("\\b"); break;
			case '\f': aBuilder.Append("\\f"); break;
			case '\n': aBuilder.Append("\\n"); break;
			case '\r': aBuilder.Append("\\r"); break;
			case '\t': aBuilder.Append("\\t"); break;
			default:
				if (c < ' ')
				{
					aBuilder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
				else
				{
					aBuilder.Append(c);
				}
				break;
			}
		}
		aBuilder.Append('"');
	}

	/// <summary>
	/// Reads one JSON value at a time from the text; any malformed input throws
	/// FormatException, which jsonDecode turns into null.
	/// </summary>
	private class Parser
	{
		private readonly string myText;
		/// <summary>
		/// The shared cursor. Each Parse method is entered with it on the value's first character
		/// and leaves it just past the value's last one.
		/// </summary>
		private int myIndex;

		public Parser(string aText)
		{
			myText = aText;
		}

		public bool AtEnd
		{
			get { return myIndex >= myText.Length; }
		}

		public void SkipWhitespace()
		{
			while (myIndex < myText.Length && char.IsWhiteSpace(myText[myIndex]))
			{
				myIndex++;
			}
		}

		private char Peek()
		{
			if (myIndex >= myText.Length)
			{
				throw new FormatException("Unexpected end of JSON text");
			}
			return myText[myIndex];
		}

		private void Expect(string aWord)
		{
			// Only the word's own letters are compared, so in "trueX" the word matches; the X then
			// fails at the caller, for example at the final AtEnd check in jsonDecode.
			if (string.CompareOrdinal(myText, myIndex, aWord, 0, aWord.Length) != 0)
			{
				throw new FormatException("Expected " + aWord);
			}
			myIndex += aWord.Length;
		}

		public object ParseValue()
		{
			// Leading whitespace is skipped here, so callers only need to skip it before
			// separators. A value starting with '+' or '.' is rejected.
			SkipWhitespace();
			char c = Peek();
			switch (c)
			{
			case '{': return ParseObject();
			case '[': return ParseArray();
			case '"': return ParseString();
			case 't': Expect("true"); return true;
			case 'f': Expect("false"); return false;
			case 'n': Expect("null"); return null;
			default:
				if (c == '-' || char.IsDigit(c))
				{
					return ParseNumber();
				}
				throw new FormatException("Unexpected character " + c);
			}
		}

		private Dictionary<string, object> ParseObject()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			// Steps over the opening brace.
			myIndex++;
			SkipWhitespace();
			if (Peek() == '}')
			{
				myIndex++;
				return result;
			}
			while (true)
			{
				SkipWhitespace();
				// Keys must be quoted strings. This is also what rejects a trailing comma: in
				// {"a":1,} the loop finds '}' where a key should be.
				if (Peek() != '"')
				{
					throw new FormatException("Expected a key");
				}
				string key = ParseString();
				SkipWhitespace();
				if (Peek() != ':')
				{
					throw new FormatException("Expected ':'");
				}
				myIndex++;
				// A repeated key keeps its last value.
				result[key] = ParseValue();
				SkipWhitespace();
				char c = Peek();
				// The separator is consumed before it is checked, so after a ',' the loop starts
				// on the next key.
				myIndex++;
				if (c == '}')
				{
					return result;
				}
				if (c != ',')
				{
					throw new FormatException("Expected ',' or '}'");
				}
			}
		}

		private List<object> ParseArray()
		{
			List<object> result = new List<object>();
			myIndex++;
			SkipWhitespace();
			if (Peek() == ']')
			{
				myIndex++;
				return result;
			}
			while (true)
			{
				// In [1,] this ParseValue meets ']' and throws, so trailing commas are refused
				// here too.
				result.Add(ParseValue());
				SkipWhitespace();
				char c = Peek();
				myIndex++;
				if (c == ']')
				{
					return result;
				}
				if (c != ',')
				{
					throw new FormatException("Expected ',' or ']'");
				}
			}
		}

		private string ParseString()
		{
			StringBuilder builder = new StringBuilder();
			// Steps over the opening quote. Raw control characters inside the string are kept as
			// they are.
			myIndex++;
			while (true)
			{
				char c = Peek();
				myIndex++;
				if (c == '"')
				{
					return builder.ToString();
				}
				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}
				char escape = Peek();
				myIndex++;
				switch (escape)
				{
				case '"': builder.Append('"'); break;
				case '\\': builder.Append('\\'); break;
				case '/': builder.Append('/'); break;
				case 'b': builder.Append('\b'); break;
				case 'f': builder.Append('\f'); break;
				case 'n': builder.Append('\n'); break;
				case 'r': builder.Append('\r'); break;
				case 't': builder.Append('\t'); break;
				case 'u':
					// The length is checked before Substring so that short text throws
					// FormatException, which jsonDecode catches, instead of an argument exception.
					if (myIndex + 4 > myText.Length)
					{
						throw new FormatException("Short \\u escape");
					}
					int code;
					if (!int.TryParse(myText.Substring(myIndex, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
					{
						throw new FormatException("Bad \\u escape");
					}
					builder.Append((char)code);
					myIndex += 4;
					break;
				default:
					throw new FormatException("Bad escape");
				}
			}
		}

		private double ParseNumber()
		{
			int start = myIndex;
			// The scan takes any run of these characters and leaves the judgement to
			// double.TryParse: 1.5e3 gives 1500, 01 gives 1, and 1-2 is taken whole and rejected.
			while (myIndex < myText.Length && "+-0123456789.eE".IndexOf(myText[myIndex]) >= 0)
			{
				myIndex++;
			}
			double number;
			if (!double.TryParse(myText.Substring(start, myIndex - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				throw new FormatException("Bad number");
			}
			return number;
		}
	}
}
