/*
 * Plays the rider's pain sound on any collision.
 */
using UnityEngine;
public class PlayerCollisionHandler : MonoBehaviour {
	public BikeAnimation SelfBikeAnimation;
	void OnCollisionEnter (Collision Col) {
		SelfBikeAnimation.PlayPainSound();
	}
}
