/*
 * Serializable data for game modes, shown in the Unity inspector: a ModeData names a mode and
 * holds its missions. Each MissionData carries text, a mission type, a star requirement and
 * per-type settings grouped under inspector headers.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class ModeData
{
    public string ModeName;
    public List<MissionData> Missions = new List<MissionData>();
}

[System.Serializable]
public class MissionData
{
    public string MissionName;
    public int MapId;

    public string MissionBrief;
    public string ObjectiveBarText;
    public string MiniBrief;
    public MissionManager.MissionTypes MissionType;

    public int StarsRequired;

    [Header("Drive to destination missions")]
    public Vector3 TargetLocation;
    public GameObject DestinationMarker;

    [Header("AI related missions")]
    public GameObject AIVehicleTemplate;
    /// <summary>
    /// An auto-property, so Unity does not serialize it and it stays out of the inspector; it holds
    /// the vehicle set at runtime rather than configured data.
    /// </summary>
    public NavAgentTest ActiveAIVehicle { get; set; }
    public Color AIVehicleColour = Color.white;
    public float TargetDamage;

    /// <summary>
    /// Allocated with two entries by default; the inspector can resize it.
    /// </summary>
    public float[] TimesForStarRewards = new float[2];
    public List<int> BlacklistedTrafficPrefabIds = new List<int>();

    [Header("Collect missions")]
    public List<Vector3> ItemSpawnLocations = new List<Vector3>();
    public List<GameObject> ItemSpawnTemplate = new List<GameObject>();
    /// <summary>
    /// Like ActiveAIVehicle, this is a runtime-only property and starts out null until assigned.
    /// </summary>
    public List<GameObject> ActiveItems { get; set; }
}
