/*
 * Removes itself when launched from the startup scene; otherwise the first Update hides the
 * object, then removes itself.
 */
using UnityEngine;

public class TopbarRoot : MonoBehaviour {
	bool skipIfStartedFromStartup = true;

	void Awake () {
		if (skipIfStartedFromStartup && RootSingleton.instance.StartedFromStartupScene) {
			Destroy(this);
			return;
		}
	}

	void Update () {
		gameObject.SetActive(false);
		Destroy(this);
	}
}
