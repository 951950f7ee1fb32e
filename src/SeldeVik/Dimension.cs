/*
 * Holds one size as a number plus a Unit. It is parsed from strings such as "fill", "50%", "20px"
 * or "20", and str turns it back into that form.
 */
using UnityEngine;

namespace SeldeVik
{
	public class Dimension {

		public float value = 0;
		public Unit unit = Unit.PX;

		public Dimension (float _value, Unit _unit) {
			value = _value;
			unit = _unit;
		}

		/// <summary>
		/// "min" yields 0 PX, not MIN. "50%" yields 50 PCT, and both "20px" and "20" yield 20 PX.
		/// int.Parse rejects fractions such as "1.5".
		/// </summary>
		public Dimension (string s) {
			if (s == "min") {
				value = 0;
				unit = Unit.PX;
			} else
			if (s == "fill") {
				value = 0;
				unit = Unit.FILL;
			}
			else if (s.EndsWith ("%")) {
				value = int.Parse (s.Substring (0, s.Length - 1));
				unit = Unit.PCT;
			} else if (s.EndsWith ("px")) {
				value = int.Parse (s.Substring (0, s.Length - 2));
				unit = Unit.PX;
			} else {
				value = int.Parse (s);
				unit = Unit.PX;
			}
		}

		public Dimension (int i) {
			value = i;
			unit = Unit.PX;
		}

		/// <summary>
		/// For example, 50 with PCT gives "50%". FILL and MIN ignore the value.
		/// </summary>
		public string str () {
			string s = string.Empty + value;
			switch (unit) {
			case Unit.PX:
				s = s + "px";
				break;
			case Unit.PCT:
				s = s + "%";
				break;
			case Unit.MIN:
				s = "min";
				break;
			case Unit.FILL:
				s = "fill";
				break;
			}
			return s;
		}
	}
}
