/*
 * Logs the name of every object this one collides with.
 */
using UnityEngine;
public class CollisionDebug : MonoBehaviour {

	void OnCollisionEnter (Collision Col) {
		Debug.Log(Col.gameObject.name);
	}
}
