/*
 * Caches its ParticleSystem and logs a message whenever one of its particles hits a collider.
 */
using UnityEngine;

public class BloodSystemScript : MonoBehaviour {

	private ParticleSystem pSystem;

	// Use this for initialization
	void Start () {
		pSystem = GetComponent<ParticleSystem> ();
	}


	private void OnParticleCollision(GameObject other){
		Debug.Log ("COLLISION");
	}
}
