/*
 * Builds typed objects from parsed JSON values (dictionaries, List<object>, strings, numbers) by
 * recursing over the target type. Primitives and strings are converted, lists and dictionaries are
 * rebuilt element by element, and BratazoObject subclasses get their public fields filled from the
 * dictionary keys of the same name. A null input gives null, and any other type passes through
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace SeldeVik {
	public class Deserializer {
		public Deserializer() {
			
		}
		
		public static object instantiateFromData(Type type, object data) {
			object result = null;
			if (data == null) {
				return null;
			}
			if (type.IsPrimitive) {
				if (type.Equals (typeof(float))) {
					result = System.Convert.ToSingle (data);
				} 
				else if (type.Equals (typeof(double))) {
					result = System.Convert.ToDouble (data);
				}
				else if (type.Equals (typeof(int))) {
					if (data.GetType() == typeof(string)) {
						result = Int32.Parse ((string)data);
					} else {
						// Non-string data must be a boxed long here, since unboxing needs the
						// exact type; for example, 5L becomes 5.
						result = (int) (long) data;
					}
				}
				else {
					result = data;
				}
			} 
			else if (type == typeof(string)) {
				if (data.GetType() == typeof(int) || data.GetType() == typeof(System.Int64) || 
				    	data.GetType() == typeof(long) || data.GetType() == typeof(float) || data.GetType() == typeof(double)) {
					// Numbers become their text form, e.g. 42L gives "42"; any other value is
					// returned as it is.
					result = string.Empty + data;
				}
				else {
					result = data;
				}
			} 
			else if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>)) {
				if (!data.GetType ().Equals (typeof(List<object>))) {
					Logger.debug ("Trying to instantiate list object from non-list");
				}
				// A non-list is only logged first, so this cast still fails for it.
				List<object> target = (List<object>)data;
				
				Type[] typeParams = type.GetGenericArguments ();
				Type typeInParam = typeParams [0];
				IList objList = (IList)Activator.CreateInstance (type);
				foreach (object jobj in target) {
					object mobj = instantiateFromData (typeInParam, jobj);
					objList.Add (mobj);
				}
				result = objList;
			} 
			else if (type.IsSubclassOf (typeof(BratazoObject))) {
				if (!data.GetType ().IsGenericType || data.GetType ().GetGenericTypeDefinition () != typeof(Dictionary<,>)) {
					Logger.debug ("Trying to instantiate object from non-dictionary (type " + data.GetType () + ") value = " + data + "");
				}
				Dictionary<string, object> target = (Dictionary<string, object>)data;
				// A "type" entry picks a subclass, first as "SeldeVik."+name and then as the bare
				// name; if neither resolves, the declared type is used.
				if (target.ContainsKey ("type")) {
					Type derived = Type.GetType ("SeldeVik." + (string)target ["type"]);
					if (derived != null) {
						type = derived;
					} 
					else {
						derived = System.Type.GetType ((string)target ["type"]);
						if (derived != null) {
							Logger.debug ("Found subclass " + target ["type"]);
							type = derived;
						}
					}
				}
				object mObj = Activator.CreateInstance (type);
				FieldInfo[] fieldArray = type.GetFields ();
				for (int i = 0; i < fieldArray.Length; i++) {
					string fkey = fieldArray [i].Name;
					Type fType = fieldArray [i].FieldType;
					// Fields with no matching key keep the defaults set by the parameterless
					// constructor.
					if (target.ContainsKey (fkey)) {
						object value = target [fkey];
						object mValue = instantiateFromData (fType, value);
						fieldArray [i].SetValue (mObj, mValue);
					}
				}
				result = mObj;
			} 
			else if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(Dictionary<,>)) {
				if (data.GetType ().GetGenericTypeDefinition () != typeof(Dictionary<,>)) {
					Logger.debug ("Trying to instantiate dictionary from non-dictionary (type " + data.GetType () + ")");
				}
				Type[] typeParams = type.GetGenericArguments ();
				Type keyType = typeParams [0];
				Type valueType = typeParams [1];
				IDictionary dict = (IDictionary)Activator.CreateInstance (type);
				Dictionary<string, object> target = (Dictionary<string, object>)data;
				foreach (string tKey in target.Keys) {
					// Keys are strings in the source and are converted to the target key type like
					// any other value.
					object mKey = instantiateFromData (keyType, tKey);
					object mValue = instantiateFromData (valueType, target [tKey]);
					dict [mKey] = mValue;
				}
				result = dict;
			} 
			else {
				result = data;
			}

			return result;

		}
	}
}
