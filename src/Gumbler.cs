/*
 * Keeps one persistent Gumbler object alive across scene loads and answers Gumbler queries; all
 * three report false, so callers take their non-Gumbler branch.
 */
using UnityEngine;

public class Gumbler : MonoBehaviour {

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    static Gumbler sharedInstance { get; set; }

	public static void Create() {
		if (sharedInstance == null) {
			GameObject go = new GameObject("Gumbler");
			sharedInstance = go.AddComponent<Gumbler>();
		}
	}

	public static bool isGumblerEnabled() {
		return false;
	}

	public static bool isGumblerGame() {
		return false;
	}

	public static bool hasOldMatchResult() {
		return false;
	}
}
