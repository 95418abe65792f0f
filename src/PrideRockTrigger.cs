/*
 * Plays this object's sound when an object tagged Bird enters its trigger.
 */
using UnityEngine;

public class PrideRockTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		if (other.tag == "Bird") {
			this.gameObject.GetComponent<AudioSource>().Play();
		}
	}
}
