/*
 * On disable, clears live particles and stops the attached ParticleSystem.
 */
using UnityEngine;

public class StopParticleOnDisable : MonoBehaviour {

	void OnDisable () {
		GetComponent<ParticleSystem>().Clear();
		GetComponent<ParticleSystem>().Stop();
	}
}
