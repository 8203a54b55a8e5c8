/*
 * Moves traffic cars along looping lanes of waypoints on the active map. SpawnRandomTrafficVehicle
 * picks an allowed prefab, a random lane and a random point on one of that lane's segments, then
 * records the car with the lane index it is heading for. Each frame, Update moves every car toward
 * that waypoint at the lane's speed. A car holds still while it is within StopDistance of a closed
 * waypoint it heads for, or while either registered vehicle is close in front of it.
 * DespawnAllTraffic destroys the cars and reopens every closed waypoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrafficLaneManager : MonoBehaviour
{
	#region Singleton Pattern
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static TrafficLaneManager Instance;
	#endregion
	#region Traffic Data
	[System.Serializable]
	public class TrafficMapData
	{
		public List<Vector3> Waypoints = new List<Vector3>();
		public List<TrafficLaneData> Lanes = new List<TrafficLaneData>();
	}

	[System.Serializable]
	public class TrafficLaneData
	{
		/// <summary>
		/// Indices into the map's Waypoints in driving order, looping from the last back to the
		/// first; a lane needs at least two.
		/// </summary>
		public List<int> WaypointIds = new List<int>();
		public float Speed = 10f;
	}

	private class TrafficCar
	{
		public Transform Car;
		/// <summary>
		/// The map's own list, so a car keeps its spawn map after SetActiveMap.
		/// </summary>
		public List<Vector3> Waypoints;
		public TrafficLaneData Lane;
		public int NextPoint;
	}

	[Tooltip("Holds the player bike's layer")]
	public LayerMask PlayerLayer;

	[Tooltip("A prefab's index is the id MissionData.BlacklistedTrafficPrefabIds uses")]
	public List<GameObject> TrafficPrefabs = new List<GameObject>();

	[Tooltip("One per map id")]
	public List<TrafficMapData> Maps = new List<TrafficMapData>();

	[Tooltip("How far ahead of a car the player's bike or the mission's target vehicle stops it")]
	public float StopDistance = 12f;

	public int TotalAIVehicles { get; private set; }

	private int ActiveMapId;
	private Transform ActiveVehicle;
	private Transform ActiveAIVehicle;
	private List<TrafficCar> Cars = new List<TrafficCar>();
	private List<int> ClosedIntersections = new List<int>();
	#endregion
	#region Unity Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	private void Update()
	{
		foreach (TrafficCar Traffic in Cars)
		{
			List<Vector3> Waypoints = Traffic.Waypoints;
			int NextId = Traffic.Lane.WaypointIds[Traffic.NextPoint];
			Vector3 Target = Waypoints[NextId];
			bool IsAtClosedIntersection = ClosedIntersections.Contains(NextId) && Vector3.Distance(Traffic.Car.position, Target) <= StopDistance;
			if (IsAtClosedIntersection || IsBlocking(ActiveVehicle, Traffic.Car) || IsBlocking(ActiveAIVehicle, Traffic.Car))
				continue;

			Traffic.Car.position = Vector3.MoveTowards(Traffic.Car.position, Target, Traffic.Lane.Speed * Time.deltaTime);
			// MoveTowards lands exactly on the target once the target is within this frame's step.
			if (Traffic.Car.position == Target)
			{
				Traffic.NextPoint++;
				// For ids [4, 7, 9], arriving at 9 makes NextPoint 3, so the car jumps to waypoint
				// 4 and aims at 7, which is index 1.
				if (Traffic.NextPoint >= Traffic.Lane.WaypointIds.Count)
				{
					Traffic.Car.position = Waypoints[Traffic.Lane.WaypointIds[0]];
					Traffic.NextPoint = 1;
				}
				Traffic.Car.rotation = Quaternion.LookRotation(Waypoints[Traffic.Lane.WaypointIds[Traffic.NextPoint]] - Traffic.Car.position);
			}
		}
	}
	#endregion
	#region Traffic Functions
	public void SetActiveMap(int MapId)
	{
		ActiveMapId = MapId;
	}

	public void SetActiveVehicle(Transform Vehicle)
	{
		ActiveVehicle = Vehicle;
	}

	public void SetActiveAIVehicle(Transform Vehicle)
	{
		ActiveAIVehicle = Vehicle;
	}

	public void CloseIntersection(int WaypointId)
	{
		ClosedIntersections.Add(WaypointId);
	}

	public void SpawnRandomTrafficVehicle()
	{
		List<int> AllowedPrefabs = new List<int>();
		for (int i = 0; i < TrafficPrefabs.Count; i++)
		{
			if (!MissionManager.Instance.IsActiveInMission || !MissionManager.Instance.IsCarBlacklisted(i))
				AllowedPrefabs.Add(i);
		}

		TrafficMapData Map = Maps[ActiveMapId];
		TrafficLaneData Lane = Map.Lanes[Random.Range(0, Map.Lanes.Count)];
		// With ids [2, 5, 8], NextPoint 2 picks the segment from waypoint 5 to 8, and Random.value
		// places the car along it.
		int NextPoint = Random.Range(1, Lane.WaypointIds.Count);
		Vector3 From = Map.Waypoints[Lane.WaypointIds[NextPoint - 1]];
		Vector3 To = Map.Waypoints[Lane.WaypointIds[NextPoint]];

		TrafficCar Traffic = new TrafficCar();
		Traffic.Car = Instantiate(TrafficPrefabs[AllowedPrefabs[Random.Range(0, AllowedPrefabs.Count)]], Vector3.Lerp(From, To, Random.value), Quaternion.LookRotation(To - From)).transform;
		Traffic.Waypoints = Map.Waypoints;
		Traffic.Lane = Lane;
		Traffic.NextPoint = NextPoint;
		Cars.Add(Traffic);
		TotalAIVehicles = Cars.Count;
	}

	public void DespawnAllTraffic()
	{
		foreach (TrafficCar Traffic in Cars)
		{
			Destroy(Traffic.Car.gameObject);
		}
		Cars.Clear();
		TotalAIVehicles = 0;
		ClosedIntersections.Clear();
	}

	// True while Vehicle is within StopDistance in front of Car.
	private bool IsBlocking(Transform Vehicle, Transform Car)
	{
		if (Vehicle == null)
			return false;
		Vector3 ToVehicle = Vehicle.position - Car.position;
		// With the car facing +z, an offset of (3, 0, 5) blocks at a distance of about 5.8, while
		// (3, 0, -5) lies behind.
		return ToVehicle.magnitude <= StopDistance && Vector3.Dot(ToVehicle, Car.forward) > 0f;
	}
	#endregion
}
