/*
 * Loads the player's settings, analytics, mode progress and vehicle data from PlayerPrefs as JSON,
 * each under the name of its SaveDataTypes value. On Awake it pads the mode, mission and vehicle
 * lists to the counts in MissionManager and VehicleManager. SaveSingle writes one store back and
 * flushes PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveDataManager : MonoBehaviour
{
	#region Singleton Pattern
	public static SaveDataManager Instance;
	#endregion
	#region Save Data
	public enum SaveDataTypes
	{
		SavedData_Settings,
		SavedData_Analytics,
		SavedData_Modes,
		SavedData_VehicleData
	}

	/// <summary>
	/// JsonUtility cannot serialize a bare list, so the lists are wrapped in these classes for
	/// loading and saving.
	/// </summary>
	[System.Serializable]
	public class ModeStoreList
	{
		public List<ModeStore> Modes = new List<ModeStore>();
	}

	[System.Serializable]
	public class VehicleStoreList
	{
		public List<VehicleStore> Vehicles = new List<VehicleStore>();
	}

	public SettingsStore PlayerSettings { get; set; }
	public AnalyticsStore PlayerAnalytics { get; set; }
	public List<ModeStore> PlayerModes { get; set; }
	public List<VehicleStore> PlayerVehicleData { get; set; }
	#endregion
	#region Unity Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;

		// Their Instance may not be set yet, so the counts are read from the objects themselves.
		MissionManager Missions = FindObjectOfType<MissionManager>();
		VehicleManager Vehicles = FindObjectOfType<VehicleManager>();

		PlayerSettings = Load(SaveDataTypes.SavedData_Settings, new SettingsStore());
		PlayerAnalytics = Load(SaveDataTypes.SavedData_Analytics, new AnalyticsStore());
		PlayerModes = Load(SaveDataTypes.SavedData_Modes, new ModeStoreList()).Modes;
		PlayerVehicleData = Load(SaveDataTypes.SavedData_VehicleData, new VehicleStoreList()).Vehicles;

		// Saves from an older build may hold fewer modes, missions or vehicles than there are now.
		for (int i = 0; i < Missions.Modes.Count; i++)
		{
			// A save holding 1 mode when there are now 2 gets a new ModeStore, then its missions
			// are padded to that mode's count.
			if (PlayerModes.Count <= i)
				PlayerModes.Add(new ModeStore());
			while (PlayerModes[i].Missions.Count < Missions.Modes[i].Missions.Count)
				PlayerModes[i].Missions.Add(new MissionStore());
		}
		while (PlayerVehicleData.Count < Vehicles.Vehicles.Count)
			PlayerVehicleData.Add(new VehicleStore());
	}
	#endregion
	#region Load & Save
	private T Load<T>(SaveDataTypes Type, T Default)
	{
		string Key = Type.ToString();
		// The key is the enum name, such as "SavedData_Settings"; a missing key returns Default
		// unchanged.
		return PlayerPrefs.HasKey(Key) ? JsonUtility.FromJson<T>(PlayerPrefs.GetString(Key)) : Default;
	}

	public void SaveSingle(SaveDataTypes Type)
	{
		object Data = null;
		switch (Type)
		{
			case SaveDataTypes.SavedData_Settings:
				Data = PlayerSettings;
				break;
			case SaveDataTypes.SavedData_Analytics:
				Data = PlayerAnalytics;
				break;
			case SaveDataTypes.SavedData_Modes:
				// The live list is wrapped at each save, so the JSON holds whatever it contains at
				// that moment.
				Data = new ModeStoreList { Modes = PlayerModes };
				break;
			case SaveDataTypes.SavedData_VehicleData:
				Data = new VehicleStoreList { Vehicles = PlayerVehicleData };
				break;
		}
		PlayerPrefs.SetString(Type.ToString(), JsonUtility.ToJson(Data));
		// PlayerPrefs.Save writes to disk at once, on every SaveSingle call.
		PlayerPrefs.Save();
	}
	#endregion
}
