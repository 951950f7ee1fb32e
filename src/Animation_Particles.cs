/*
 * Starts the particle systems on the listed GameObjects, either one by index from an animation
 * event or all at once; each entry must carry a ParticleSystem.
 */
using UnityEngine;


public class Animation_Particles : MonoBehaviour {
	public GameObject[] myParticles;
	
	public Animation_Particles()
	{
	}
	
	void PlayParticle(int aParticleIndex)
	{
		myParticles[aParticleIndex].GetComponent<ParticleSystem>().Play();
	}
	
	public void PlayAllParticles()
	{
		for(int i=0; i < myParticles.Length; i++)
		{
			myParticles[i].GetComponent<ParticleSystem>().Play();
		}
	}
}
