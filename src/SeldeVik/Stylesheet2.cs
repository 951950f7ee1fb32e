/*
 * Keeps prototype DocElements keyed by element type name and class, and fills the unset public
 * fields of an element from its matching prototype. setStyle registers a prototype. setValues
 * looks the prototype up by the element's runtime type name and cls, falling back to the class
 * "generic", and copies each non-null prototype field into fields that are still 0 (int, long) or
 * null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SeldeVik
{
	public class Stylesheet2 {
		private Dictionary<string,DocElement> styles = new Dictionary<string, DocElement>();

		public Stylesheet2 () {
		}

		public void setStyle(string elt, string cls, DocElement prototype) {
			string key = elt + "/" + cls;
			styles [key] = prototype;
		}

		public T getPrototype<T> (string elt, string cls) where T : DocElement {
			// first see if it is explicity set
			string key = elt + "/" + cls;
			if (styles.ContainsKey (key)) {
				return (T)styles [key];
			}

			// no? fall back to a "generic" setting with this element
			key = elt + "/" + "generic";
			if (styles.ContainsKey (key)) {
				return (T)styles [key];
			}

			return null;
		}

		/// Copies all the values from the prototype in, then sets any specific values.
		public void setValues (DocElement de) {
			DocElement prototype = getPrototype <DocElement> (de.GetType ().ToString (), de.cls);
			if (prototype == null) {
				return;
			}
			FieldInfo[] fields = de.GetType ().GetFields ();
			for (int i = 0; i < fields.Length; i++) {
				string fieldName = fields [i].Name;
				System.Type fieldType = fields [i].FieldType;
				object value = fields [i].GetValue (de);
				object protoVal = fields [i].GetValue (prototype);
				bool unset = false;
				// Boxed value-type fields other than int and long are never null, so bool or float
				// fields always count as set and keep their own values.
				if ((fieldType == typeof (int)) || (fieldType == typeof (long))) {
					unset = System.Convert.ToInt64 (value) == 0;
				} else {
					unset = (value == null);
				}
				if (unset && (protoVal != null)) {
					fields [i].SetValue (de, protoVal);
				}
			}
		}

		public string getString (string elt, string cls, string id) {
			return null;
		}

		public int getInt (string elt, string cls, string id) {
			return 0;
		}
	}
}
