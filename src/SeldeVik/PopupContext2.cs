/*
 * Collects the popup's visual inputs in the order they were added and turns them into a map from
 * id to value. Inputs with a null id or a null value are left out, and a later input with the same
 * id overwrites an earlier one.
 */
using System;
using System.Collections.Generic;

namespace SeldeVik
{
	// this is our version 2, tailored specifically to the display of a popup
	public class PopupContext2 : PopupContext {

		public Func<Dictionary<string,object>,object> callback;
		List<VisualInput> inputs;
		public Stylesheet2 stylesheet;

		public PopupContext2() {
			inputs = new List<VisualInput> ();
		}

		public void addInput(VisualInput vi) {
			inputs.Add (vi);
		}

		public List<VisualInput> getInputs() {
			return inputs;
		}

		public Dictionary<string,object> getInputValues() {
			Dictionary<string,object> dict = new Dictionary<string, object> ();
			foreach (VisualInput vi in inputs) {
				Logger.debug ("INPUT " + vi.id + " = " + vi.getValue ());
				string value = vi.getValue ();
				if ((vi.id != null) && (value != null)) {
					dict [vi.id] = vi.getValue ();
				}
			}
			return dict;
		}
	}
}
