/*
 * Tracks the player's vehicles: which one is active, how far the player has driven, which vehicles
 * are unlocked, and the active bike's siren. In a level, Update sums the active bike's speed each
 * frame and, about every ten frames, converts the sum to miles, adds it to the total, session and
 * per-vehicle counters, drains fuel and then checks unlocks; outside a level the unlock check runs
 * every frame. ActiveVehicleId indexes both Vehicles and SaveDataManager.PlayerVehicleData, so the
 * two lists must line up. FixedUpdate records the active body's velocities for
 * RestoreLastPlayerVelocities.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleManager : MonoBehaviour 
{
	public enum SirenTypes
	{
		None,
		Stinger,
		Wail,
		Yelp
	}

	public enum VehicleUnlockMethod
	{
		TotalDriveDistance,
		SessionDriveDistance,
		TotalMissionStars,
		TotalMissionsStarsInMode,
		SpecificMissionCompleteInMode
	}

	/// <summary>
	/// Set in Awake by the first instance only; a later instance leaves it pointing at the first.
	/// </summary>
	public static VehicleManager Instance;
	public List<VehicleData> Vehicles = new List<VehicleData>();
	
	public int ActiveVehicleId { get; set; }
	public float TotalDriveDistance { get; set; } // Must be UTC based (Every premium user, the distance driven is calculated and saved, this way only we can decide if vehicles should be unlocked or not
	public float TotalDriveDistanceSession { get; set; } // For vehicles only unlocked on a per session basis (Must obtain vehicle by driving a certain amount of miles each session)

	public UILabel IngameSpeedometerLabel;
	public UILabel IngameTotalDriveDistanceLabel;

	/// <summary>
	/// Overwritten every FixedUpdate with the active body's velocities, so
	/// RestoreLastPlayerVelocities reapplies the most recent physics step.
	/// </summary>
	private Vector3 LastVelocity = new Vector3();
	private Vector3 LastAngularVelocity = new Vector3();

	/// <summary>
	/// Sum of raw per-frame speeds since the last flush, not yet scaled to distance.
	/// </summary>
	private float DriveDistanceSinceLastFlush = 0.0f;
	/// <summary>
	/// Frame counter that drives both the every-other-frame speed label and the ten-frame flush.
	/// </summary>
	private int FramesSinceLastFlush = 0;

	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	private void Start()
	{
		// Only the total is persisted; TotalDriveDistanceSession is not loaded, so it starts at
		// zero on each run.
		TotalDriveDistance = PlayerPrefs.GetFloat("DriveDistance", 0.0f);

		for (int i = 0; i < Vehicles.Count; ++i)
		{
			// Event may not have been the background game manager so check to see if we need to
			// unlock any vehicles on our last session
			if (!Vehicles[i].IsUnlocked)
			{
				// Unlocks found here are set silently, without the message, timestamp or sound
				// that Update gives.
				if (CanUseVehicle(i))
				{
					Vehicles[i].IsUnlocked = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first vehicle whose product ID matches exactly, or -1 if none does.
	/// </summary>
	public int GetVehicleIDFromProductID(string ProductID)
	{
		for (int i = 0; i < Vehicles.Count; ++i)
		{
			if (Vehicles[i].InAppPurchaseProductId == ProductID)
			{
				return i;
			}
		}

		return -1;
	}

	private void OnApplicationQuit()
	{
		SaveDriveDistance();
	}

	private void OnApplicationPause(bool isPaused)
	{
		// Only save if theres something to save
		if (TotalDriveDistance > 0.0f)
		{
			SaveDriveDistance();
		}
	}

	public void SaveDriveDistance()
	{
		// A zero or negative total returns early, so the stored distance and the other saves are
		// skipped.
		if (TotalDriveDistance <= 0.0f)
		{
			return;
		}

		PlayerPrefs.SetFloat("DriveDistance", TotalDriveDistance);
		PlayerPrefs.Save();

		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData); // We also update mileage here too
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
	}

	/// <summary>
	/// Takes preformatted text and appends the unit; a missing label makes this a no-op.
	/// </summary>
	public void UpdateSpeedLabel(string Speed)
	{
		if (IngameSpeedometerLabel == null)
		{
			return;
		}

		IngameSpeedometerLabel.text = Speed + " mph";
	}

	public void UpdateDriveDistanceLabel(string Distance)
	{
		if (IngameTotalDriveDistanceLabel == null)
		{
			return;
		}

		IngameTotalDriveDistanceLabel.text = Distance + " miles";
	}

	/// <summary>
	/// Applies the velocities captured in the last FixedUpdate to whichever vehicle is active now.
	/// </summary>
	public void RestoreLastPlayerVelocities()
	{
		VehicleData Data = GetActiveVehicle();
		Rigidbody CurrentVehicleBody = Data.SelfRigidbody;

		CurrentVehicleBody.velocity = LastVelocity;
		CurrentVehicleBody.angularVelocity = LastAngularVelocity;
	}

	private void FixedUpdate()
	{
		VehicleData Data = GetActiveVehicle();
		Rigidbody CurrentVehicleBody = Data.SelfRigidbody;

		if (CurrentVehicleBody != null)
		{
			LastVelocity = CurrentVehicleBody.velocity;
			LastAngularVelocity = CurrentVehicleBody.angularVelocity;
		}
	}

	private void Update()
	{
		bool IsInGame = ScreenManager.Instance.IsIngame();
		bool IsFlushFrame = false;
		if (IsInGame)
		{
			VehicleData Data = GetActiveVehicle();
			// Reads BikeScript directly, so the active vehicle must have one while in a level.
			float CurrentSpeed = Data.BikeScript.Speed;
			DriveDistanceSinceLastFlush += CurrentSpeed;

			// Update ingame labels for certain things
			if (FramesSinceLastFlush % 2 == 0)
			{
				// Between flushes the counter runs from 1 to 10, so the label updates at 2, 4, 6,
				// 8 and 10, every other frame.
				UpdateSpeedLabel(CurrentSpeed.ToString("F0"));
			}

			// Check for flush to analytics
			if (FramesSinceLastFlush >= 10)
			{
				// UTC miles driven count first please
				DriveDistanceSinceLastFlush = (DriveDistanceSinceLastFlush / 60.0f / 60.0f) * Time.deltaTime;
				// DriveDistanceSinceLastFlush now holds miles: the summed mph readings are divided
				// by 3600 seconds and multiplied by this frame's deltaTime, which assumes steady
				// frame times; 36 mph over 10 frames of 0.02 s sums to 360, giving 360 / 3600 ×
				// 0.02 = 0.002 miles.
				TotalDriveDistance += DriveDistanceSinceLastFlush;
				TotalDriveDistanceSession += DriveDistanceSinceLastFlush;
				// Uses ActiveVehicleId to index the save list as well, relying on it matching
				// Vehicles.
				SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId].MilesDriven += DriveDistanceSinceLastFlush;
				UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));

				// Consume gas if we have not purchased anything
				if (!GameManager.Instance.IsAndroidTVBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
				{
					// Fuel drops by the miles added in this flush, not by elapsed time.
					FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);
				}

				// Marks this frame so that, in a level, the unlock check below runs only on flush
				// frames.
				IsFlushFrame = true;

				DriveDistanceSinceLastFlush = 0.0f;
				FramesSinceLastFlush = 0;
			}

			++FramesSinceLastFlush;
		}

		// Out of a level too, where a mission's stars unlock bikes
		if (IsFlushFrame || !IsInGame)
		{
			// Check for unlockable bikes
			for (int i = 0; i < Vehicles.Count; ++i)
			{
				// Must be locked and we need to meet a condition
				if (!Vehicles[i].IsUnlocked && CanUseVehicle(i))
				{
					// New vehicle unlocked!
					Vehicles[i].IsUnlocked = true;
					
					// Split based on level status!
					if (IsInGame)
					{
						// In a level, the unlock shows as an in-game message and the bike select
						// button flashes.
						IngameMessageManager.Instance.ShowMessage("New bike unlocked!\n" + Vehicles[i].BikeName, 5.0f, 1.0f);
						GameManager.Instance.SetIngameBikeSelectFlashState(true);
					}
					else
					{
						// Outside a level, a popup is used instead.
						MessagePopupManager.Instance.ShowMessage("New bike unlocked!", Vehicles[i].BikeName + " has been unlocked!");
					}

					// Stored as whole seconds since GameManager.EpochStart, measured in UTC.
					SaveDataManager.Instance.PlayerVehicleData[i].UnlockTimestamp = (int)(System.DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);

					SoundManager.Instance.PlaySound(SoundManager.SoundList.BikeUnlock);
				}
			}
		}
	}

	/// <summary>
	/// Checks the one requirement chosen by UnlockMethod, then lets a recorded purchase override
	/// it; VehicleId must be valid for both Vehicles and PlayerVehicleData.
	/// </summary>
	public bool CanUseVehicle(int VehicleId)
	{
		bool IsAvaibleToUse = false;

		switch(Vehicles[VehicleId].UnlockMethod)
		{
			case VehicleUnlockMethod.TotalDriveDistance: IsAvaibleToUse = TotalDriveDistance >= Vehicles[VehicleId].MilageNeededToUse; break;
			case VehicleUnlockMethod.SessionDriveDistance: IsAvaibleToUse = TotalDriveDistanceSession >= Vehicles[VehicleId].MilageNeededToUse; break;
			case VehicleUnlockMethod.TotalMissionStars: IsAvaibleToUse = MissionManager.Instance.GetObtainedStarCount() >= Vehicles[VehicleId].MissionStarsNeededToUse; break;
			case VehicleUnlockMethod.TotalMissionsStarsInMode: IsAvaibleToUse = MissionManager.Instance.GetObtainedStarCount(Vehicles[VehicleId].MissionStarsModeNeededToUse) >= Vehicles[VehicleId].MissionStarsNeededToUse; break;
			// A mission counts as completed once it has been passed at least once.
			case VehicleUnlockMethod.SpecificMissionCompleteInMode: IsAvaibleToUse = MissionManager.Instance.GetTotalPasses(Vehicles[VehicleId].MissionCompletedModeID, Vehicles[VehicleId].MissionCompletedLevelID) > 0; break;
		}
		
		// They could have just bought it and not re-visited the screen
		if (SaveDataManager.Instance.PlayerVehicleData[VehicleId].WasVehiclePurchased)
		{
			IsAvaibleToUse = true;
			
			// Side effect: checking a purchased vehicle also turns ads off while AdMob is enabled.
			if (AdMob_Manager.Instance.EnableAdMob)
			{
				GameManager.Instance.DisableAds();
			}
		}		
		
		return IsAvaibleToUse;
	}

	/// <summary>
	/// Builds a hint from the same requirement fields as CanUseVehicle, with colour tags around the
	/// amount; it ignores purchases, and the remaining amount can be zero or negative once the
	/// requirement is met.
	/// </summary>
	public string GetLockedReason(int VehicleId)
	{
		string LockedReason = string.Empty;

		switch(Vehicles[VehicleId].UnlockMethod)
		{
			// For example, needing 50 miles with 12.34 driven shows 37.7 more miles.
			case VehicleUnlockMethod.TotalDriveDistance: LockedReason = "Unlock by driving [FFFF00]" + ((Vehicles[VehicleId].MilageNeededToUse) - TotalDriveDistance).ToString("F1") + " more miles![-]"; break;
			case VehicleUnlockMethod.SessionDriveDistance: LockedReason = "Unlock by driving [FFFF00]" + ((Vehicles[VehicleId].MilageNeededToUse) - TotalDriveDistanceSession).ToString("F1") + " more miles this session![-]"; break;
			case VehicleUnlockMethod.TotalMissionStars: LockedReason = "Unlock by earning [FFFF00]" + ((Vehicles[VehicleId].MissionStarsNeededToUse) - MissionManager.Instance.GetObtainedStarCount()).ToString("F0") + " more stars![-]"; break;
			case VehicleUnlockMethod.TotalMissionsStarsInMode: LockedReason = "Unlock by earning [FFFF00]" + ((Vehicles[VehicleId].MissionStarsNeededToUse) - MissionManager.Instance.GetObtainedStarCount(Vehicles[VehicleId].MissionStarsModeNeededToUse)).ToString("F0") + " more mission stars in mode![-]"; break;
			case VehicleUnlockMethod.SpecificMissionCompleteInMode:
			{
				MissionData CompletableMissionData = MissionManager.Instance.GetMissionData(Vehicles[VehicleId].MissionCompletedModeID, Vehicles[VehicleId].MissionCompletedLevelID);
				string ModeName = MissionManager.Instance.Modes[Vehicles[VehicleId].MissionCompletedModeID].ModeName;

				LockedReason = "Unlock by completing [FFFF00]" + CompletableMissionData.MissionName + "[-] in [FFFF00]" + ModeName + "[-]!";
			}
			break;
		}

		return LockedReason;
	}

	public float MilesNeededVehicle(int VehicleId)
	{
		// Measures against the total distance, whatever UnlockMethod the vehicle uses.
		return Vehicles[VehicleId].MilageNeededToUse - TotalDriveDistance;
	}

	// Event is executed on level change to select the get last saved vehicle
	public void LoadSavedVehicleSelection()
	{
		// Passes the saved ID to OnVehicleChanged, which rejects an out-of-range value with a
		// warning.
		int LastPlayerVehicleID = SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID;

		OnVehicleChanged(LastPlayerVehicleID);
	}

	// Called by selecting a new bike after game load
	public void OnVehicleChanged(int NewVehicleId)
	{
		// Saves the distance before switching, even when the new ID turns out to be invalid.
		SaveDriveDistance();

		int OldVehicleId = ActiveVehicleId;

		// Make the vehicle active and stop the old one
		if (NewVehicleId >= 0 && Vehicles.Count > NewVehicleId)
		{
			ActiveVehicleId = NewVehicleId;
			VehicleData ActiveVehicleData = GetActiveVehicle();

			if (OldVehicleId >= 0)
			{
				VehicleData OldVehicle = Vehicles[OldVehicleId];
				// The new body takes the old one's position and rotation, so the swap happens in
				// place; picking the current vehicle again disables it and re-enables it where it
				// stands.
				OldVehicle.Container.SetActive(false);
				ActiveVehicleData.Container.transform.position = OldVehicle.Container.transform.position;
				ActiveVehicleData.Container.transform.rotation = OldVehicle.Container.transform.rotation;
				ActiveVehicleData.Container.SetActive(true);
				
				// Follow the correct vehicle on bike change
				CameraManager.Instance.SetFollowTarget(ActiveVehicleData.Camera3rdPersonTransform);
			}
			
			// Set player AI target player vehcile
			TrafficLaneManager.Instance.SetActiveVehicle(ActiveVehicleData.Container.transform);
			// Persisting the choice lets LoadSavedVehicleSelection restore it later.
			SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = NewVehicleId;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		}
		else
		{
			Debug.LogWarning("Selected player vehicle does not exist in the PlayerVehicles list!");
		}
	}

	public VehicleData GetActiveVehicle()
	{
		// No bounds check, so an out-of-range ActiveVehicleId throws.
		return Vehicles[ActiveVehicleId];
	}

	// Sets siren type to next siren
	public void NextSiren()
	{
		// Cycles Stinger, Wail, Yelp, None, then back to Stinger.
		VehicleData Data = GetActiveVehicle();

		switch (Data.ActiveSirenType)
		{
			case SirenTypes.Stinger: ChangeSirenType(SirenTypes.Wail); break;
			case SirenTypes.Wail: ChangeSirenType(SirenTypes.Yelp); break;
			case SirenTypes.Yelp: ChangeSirenType(SirenTypes.None); break;
			case SirenTypes.None: ChangeSirenType(SirenTypes.Stinger); break;
		}
	}

	public bool IsActiveVehicleSirenOn()
	{
		if (!HasActiveVehicleGotSiren()) { return false; }

		VehicleData Data = GetActiveVehicle();
		return (Data.ActiveSirenType != SirenTypes.None);
	}

	public bool HasActiveVehicleGotSiren()
	{
		VehicleData Data = GetActiveVehicle();
		// Only the stinger sound is checked, so a bike counts as having a siren whenever that
		// sound exists.
		if (Data.BikeScript == null || Data.BikeScript.BikeSounds.StingerSiren == null) { return false; }
		return true;
	}

	public void ChangeSirenType(SirenTypes Type)
	{
		VehicleData Data = GetActiveVehicle();
		// A vehicle without a bike script or a stinger sound is forced to None.
		if (Data.BikeScript == null || Data.BikeScript.BikeSounds.StingerSiren == null)
		{
			Type = SirenTypes.None;
		}
		Data.ActiveSirenType = Type;

		SoundManager.SoundList NewActiveSound = SoundManager.SoundList.SirenStinger;

		switch (Type) 
		{			
			case SirenTypes.Stinger: NewActiveSound = SoundManager.SoundList.SirenStinger; break;
			case SirenTypes.Wail: NewActiveSound = SoundManager.SoundList.SirenWail; break;
			case SirenTypes.Yelp: NewActiveSound = SoundManager.SoundList.SirenYelp; break;
			case SirenTypes.None: break;
		 }

		// Update ingame label if it exists
		if (IngameLabelManager.Instance != null)
		{
			IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Siren, string.Empty);
		}
		
		// Stop any other sounds
		for (int i = 0; i < Vehicles.Count; ++i)
		{
			// Every vehicle's sirens are stopped first, so only the newly chosen one can be
			// playing.
			BikeControl BikeRoot = Vehicles[i].BikeScript;
			if (BikeRoot == null)
			{
				continue;
			}

			if (BikeRoot.BikeSounds.StingerSiren != null) { BikeRoot.BikeSounds.StingerSiren.Stop(); }
			if (BikeRoot.BikeSounds.WailSiren != null) { BikeRoot.BikeSounds.WailSiren.Stop(); }
			if (BikeRoot.BikeSounds.YelpSiren != null) { BikeRoot.BikeSounds.YelpSiren.Stop(); }
		}
		
		if (Type != SirenTypes.None)
		{
			if (Data.BikeScript != null)
			{
				switch (NewActiveSound)
				{
					// The siren state is turned on only when the matching sound exists.
					case SoundManager.SoundList.SirenStinger: if (Data.BikeScript.BikeSounds.StingerSiren != null) { Data.BikeScript.BikeSounds.StingerSiren.Play(); Data.Siren.SetSirenState(true); } break;
					case SoundManager.SoundList.SirenWail: if (Data.BikeScript.BikeSounds.WailSiren != null) { Data.BikeScript.BikeSounds.WailSiren.Play(); Data.Siren.SetSirenState(true); } break;
					case SoundManager.SoundList.SirenYelp: if (Data.BikeScript.BikeSounds.YelpSiren != null) { Data.BikeScript.BikeSounds.YelpSiren.Play(); Data.Siren.SetSirenState(true); } break;
				}
			}
		}
		else
		{
			// Data.Siren must be set, since choosing None always calls it here.
			Data.Siren.SetSirenState(false);
		}
	}

	/// <summary>
	/// A car is flipped in place, while a bike restarts its level: by map ID in freeplay, otherwise
	/// by mode and mission.
	/// </summary>
	public void FlipVehicle()
	{
		VehicleData Data = GetActiveVehicle();
		if (Data.CarScript != null)
		{
			Data.CarScript.FlipVehicle();
		}
		else if (Data.BikeScript != null)
		{
			if (MissionManager.Instance.IsActiveFreeplay)
			{
				GameManager.Instance.CleanupLevel();
				GameManager.Instance.StartLevel(GameManager.Instance.ActiveMapID);
			}
			else
			{
				GameManager.Instance.CleanupLevel();
				GameManager.Instance.StartLevel(MissionManager.Instance.ActiveModeId, MissionManager.Instance.ActiveMissionId);
			}
		}
	}

	/// <summary>
	/// Only cars are repaired; nothing is done for a bike.
	/// </summary>
	public void RepairVehicle()
	{
		VehicleData Data = GetActiveVehicle();
		if (Data.CarScript != null)
		{
			GetActiveVehicle().CarScript.RepairVehicle();
		}
		else if (Data.BikeScript != null)
		{
		}
	}
}
