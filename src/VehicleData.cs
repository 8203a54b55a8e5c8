/*
 * Serializable per-vehicle record of display text, scene references and unlock requirements;
 * VehicleManager.CanUseVehicle reads only the requirement fields that match UnlockMethod.
 */
using UnityEngine;

[System.Serializable]
public class VehicleData
{
	public string BikeName;
	public string TopSpeed;
	public string AccelerationRating;
	public string SkinName;
	public string FunFact;
	public string InAppPurchaseProductId;
	public GameObject Container; // The model root of the vehicle
	public VehicleHandler CarScript; // Vehicle script
	public BikeControl BikeScript;
	public SirenHandler Siren;
	public Rigidbody SelfRigidbody;
	public Transform Camera3rdPersonTransform;
	public Transform Camera1stPersonTransform_Bike;
	public Transform Camera1stPersonTransform_Player;
	public VehicleManager.SirenTypes ActiveSirenType;
	public VehicleManager.VehicleUnlockMethod UnlockMethod;
	/// <summary>
	/// Compared against the total or the session distance, depending on UnlockMethod.
	/// </summary>
	public float MilageNeededToUse;
	public int MissionStarsNeededToUse;
	public int MissionStarsModeNeededToUse;
	public int MissionCompletedLevelID;
	public int MissionCompletedModeID;

	/// <summary>
	/// Runtime-only, because Unity does not serialize auto-properties; VehicleManager sets it when
	/// an unlock condition is met.
	/// </summary>
	public bool IsUnlocked { get; set; }
}
