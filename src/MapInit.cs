/*
 * At Start, stores MapObject in GameManager.Instance.MapObjects under key MapId.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class MapInit : MonoBehaviour {

	public int MapId;
	public GameObject MapObject;

	// Use this for initialization
	void Start () {
		GameManager.Instance.MapObjects[MapId] = MapObject;
	}
	
}
