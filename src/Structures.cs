using UnityEngine;
using System;
using System.Collections.Generic;


#region All Scriptable Objects & Setup Stuff
[System.Serializable]
public class SpawnPositions
{
    public List<Transform> FreeplaySpawns = new List<Transform>();

    [System.Serializable]
    public class MissionSpawnGrouping
    {
        public List<Transform> MissionSpawn = new List<Transform>();
    };


    public List<MissionSpawnGrouping> MissionSpawns = new List<MissionSpawnGrouping>();
}

#endregion

#region NGUI Advertisements stuff

[System.Serializable]
public class IAS_Grouping
{
    public int ScreenID { get; set; }
    private System.Collections.Generic.List<string> _SlotIDs = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> SlotIDs
    {
        get { return this._SlotIDs; }
        set { this._SlotIDs = value; }
    }
}
#endregion
