/*
 * Serializable spawn lists for the inspector: one list of free-play spawn transforms, and for each
 * mission entry its own list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnPositions
{
	public List<Transform> FreeplaySpawns = new List<Transform>();
	public List<SpawnModePositions> MissionSpawns = new List<SpawnModePositions>();
}

[System.Serializable]
public class SpawnModePositions
{
	public List<Transform> MissionSpawn = new List<Transform>();
}
