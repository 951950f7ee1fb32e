/*
 * Tracks which named engine components have finished starting: a subclass calls componentReady,
 * which sets its own flag and, for the four names known to a static table shared by all instances,
 * that table's entry. A "Database" component also notifies the engine.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SeldeVik
{
	public class EngineComponent
	{
		public bool ready = false;

		public string name;
		
		public static bool readySent = false;

		private static Dictionary<string, bool> componentNames = new Dictionary<string, bool>() {{"LocalServer", false}, {"JsRunner", false}, {"Database", false}, {"UserManager", false}};
		
		public EngineComponent(string name)
		{
			Debug.Log("BratazoEngine.EngineComponent() " + name);
			this.name = name;
		}

		protected void componentReady()
		{
			Debug.Log("******************************** COMPONENT READY " + name);
			ready = true;
			// Other names set only the instance flag; the table never gains keys.
			if (componentNames.ContainsKey(name)) {
				componentNames[name] = true;
			}
			// Stays true only if all four entries are true.
			bool allReady = true;
			foreach (string key in componentNames.Keys) {
				allReady &= componentNames[key];
			}

			if (name == "Database") {
				BratazoEngine.instance.databaseUpdated();
			}
			if (allReady) {
			}
		}
	} // CLASS EngineComponent
	
} // NAMESPACE
