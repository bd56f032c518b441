// Stand-in for the plugins' shared helper Prime31.Utils: logObject prints an object with
// Debug.Log, a dictionary or list as its entries.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public static class Utils {
		public static void logObject(object obj) {
			Debug.Log(Describe(obj));
		}

		// "{ key: value, ... }" for a dictionary, "[ a, b ]" for a list, nested as deep as they go.
		static string Describe(object obj) {
			if (obj == null) {
				return "null";
			}
			if (obj is string) {
				return (string)obj;
			}
			List<string> parts = new List<string>();
			if (obj is IDictionary) {
				foreach (DictionaryEntry entry in (IDictionary)obj) {
					parts.Add(Describe(entry.Key) + ": " + Describe(entry.Value));
				}
				return "{ " + string.Join(", ", parts) + " }";
			}
			if (obj is IEnumerable) {
				foreach (object item in (IEnumerable)obj) {
					parts.Add(Describe(item));
				}
				return "[ " + string.Join(", ", parts) + " ]";
			}
			return obj.ToString();
		}
	}
}
