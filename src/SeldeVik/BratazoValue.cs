/*
 * Wraps an arbitrary object and reads or writes it by string key when it is a dictionary, or reads
 * it by int index when it is a list. A shared wrapper around null marks missing entries.
 */
using UnityEngine;
using System.Collections.Generic;
using SeldeVik.MiniJSON;

namespace SeldeVik
{
	public class BratazoValue {

		private object value;

		public BratazoValue (object o) {
			value = o;
		}

		private static BratazoValue nullValue = new BratazoValue (null);

		public static void fromJson (string json) {
			object o = Json.Deserialize (json);

		}

		public static void fromObject (object o) {
		}

		public static BratazoValue dict() {
			return new BratazoValue (new Dictionary<string,object> ());
		}

		public static BratazoValue list() {
			return new BratazoValue (new List<object> ());
		}

		/// <summary>
		/// Writes only when the wrapped value is a dictionary and the selector is a string.
		/// Otherwise it changes nothing. It always returns this so that calls can be chained.
		/// </summary>
		public BratazoValue set(object sel, object value) {
			if (this.value == null) {
				return this;
			}
			System.Type t1 = this.value.GetType ();
			System.Type t2 = sel.GetType ();
			if (t1.IsGenericType && (t1.GetGenericTypeDefinition () == typeof (Dictionary<,>)) && (t2 == typeof (string))) {
				var dict = (Dictionary<string,object>)this.value;
				dict [(string)sel] = value;
			} 
			return this;
		}

		/// <summary>
		/// A found element is returned as stored, not wrapped. A missing key, an index of count or
		/// more, or a null wrapped value gives nullValue. A selector that fits neither a list nor a
		/// dictionary gives plain null.
		/// </summary>
		public object get (object sel) {
			if (value == null) {
				return nullValue;
			}
			System.Type t1 = value.GetType ();
			System.Type t2 = sel.GetType ();
			if (t1.IsGenericType && (t1.GetGenericTypeDefinition () == typeof (List<>)) && (t2 == typeof (int))) {
				int count = (value as List<object>).Count;
				if ((int)sel < count) {
					return (value as List<object>) [(int)sel];
				} 
				else {
					return nullValue;
				}
			}
			else if (t1.IsGenericType && (t1.GetGenericTypeDefinition () == typeof (Dictionary<,>)) && (t2 == typeof (string))) {
				Dictionary<string,object> dict = (Dictionary<string,object>)value;
				if (dict.ContainsKey ((string)sel)) {
					return dict [(string)sel];
				} else {
					return nullValue;
				}
			}
			return null;
		}
	}
}
