/*
 * Runs the mission flow of a driving game. It holds the per-mode mission definitions and spawns
 * and tears down each mission's collectables, destination markers or AI vehicle. On each in-game
 * frame it measures the player's progress and drives an objective meter, a direction arrow and
 * fading brief text. The usual path is SetActiveMission (sets the ids and counts an attempt), then
 * OnMissionStart, then Update and UpdateObjectiveBar each frame until OnMissionComplete or
 * OnMissionFailed slows time to a stop, awards stars, shows the end overlays and saves counters.
 * Nearly every method reads the mission picked by ActiveModeId and ActiveMissionId, so both must
 * index valid entries in Modes and in the saved mission stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One instance per scene is expected, reached by other code through Instance. Per-mission runtime
/// state lives in private fields that OnMissionStart and OnMissionEnd reset.
/// </summary>
public class MissionManager : MonoBehaviour
{
	#region Singleton Pattern
	/// <summary>
	/// Awake assigns this to the first instance that wakes; any later instance leaves it unchanged.
	/// </summary>
	public static MissionManager Instance;
	#endregion

	#region Mission Data
	/// <summary>
	/// Indexed by mode id, and each mode's Missions list by mission id. GetMissionData indexes
	/// directly, so an out-of-range id throws.
	/// </summary>
	public List<ModeData> Modes = new List<ModeData>();
	public bool IsActiveFreeplay;

	/// <summary>
	/// The type selects what OnMissionStart spawns, how UpdateObjectiveBar measures progress, how
	/// stars are scored, and which messages and colours are used. Collect and DriveToDestination
	/// use spawned items; the other four use a spawned AI vehicle.
	/// </summary>
	public enum MissionTypes
	{
		Collect,
		FollowFar,
		FollowDestroy,
		FollowNear,
		DriveToDestination,
		Escort,
	}
	#endregion
	#region UI
	public UIWidget MissionBriefContainer;
	public UILabel MissionBriefLabel;
	/// <summary>
	/// Show and Hide only set these wanted-visible flags. Update then fades the matching alpha
	/// toward 1 or 0 by Time.deltaTime per frame, so a full fade takes about one second of scaled
	/// time, and only while in-game in a mission.
	/// </summary>
	private bool IsMissionBriefWantedVisible = false;

	public UIWidget ObjectiveMeterContainer;
	public UILabel ObjectMeterLabel;
	public UIWidget ObjectiveMeterInnerBar;

	/// <summary>
	/// This second meter set replaces the plain objective meter for FollowFar missions, in both the
	/// fades in Update and the bar writes in UpdateObjectiveBar.
	/// </summary>
	public UIWidget SpookMeterObjectiveMeterContainer;
	public UILabel SpookMeterObjectiveMeterLabel;
	public UIWidget SpookMeterObjectiveMeterInnerBar;
	private bool IsObjectMeterWantedVisible = false;

	public UIWidget ArrowContainer;
	public Transform ArrowTransform;
	public UITweener ArrowTween;
	private bool IsArrowWantedVisible = false;
	/// <summary>
	/// When true, GetTargetValues offsets the arrow angle by the main camera's yaw; when false, it
	/// offsets it by the player vehicle's yaw.
	/// </summary>
	private bool ArrowRelativeCamera = true;

	/// <summary>
	/// Reset to 1 at mission start and only lowered afterwards by the Escort, FollowFar and
	/// FollowNear updates. It keeps the worst closeness value reached, which MissionComplete turns
	/// into stars.
	/// </summary>
	private float ActiveMissionScorePercent = 0f;
	private int ActiveMissionItemsCollected = 0;
	private float ActiveMissionTargetDistance = 0f;
	/// <summary>
	/// Measured once at mission start; DriveToDestination divides the current distance by it both
	/// for the bar and for its failure limit.
	/// </summary>
	private float ActiveMissionInitialDistance = 0f;
	/// <summary>
	/// Set when a Collect player strays 300 or more units from the nearest collectable. While this
	/// flag is false in a Collect mission, Update skips the objective bar, so the bar and arrow
	/// refresh only on pickups. A pickup clears it again.
	/// </summary>
	private bool ActiveCollectFarFromItems = false;
	private Vector3 ActiveMissionWantedDirection = Vector3.zero;

	public GameObject MovementTutorialMessage;
	public UILabel MovementTutorialLabel;
	#endregion
	#region Mission Mechanics
	public int ActiveModeId { get; set; }
	public int ActiveMissionId { get; set; }
	public float ActiveTimeInMission { get; set; }
	public bool IsActiveInMission { get; set; }
	/// <summary>
	/// Reset at mission start. Update reads it with IsMovementTutorialActive so that the movement
	/// hint is shown at most once per mission.
	/// </summary>
	public bool HasPlayerTouchedControlsInLevel { get; set; }
	public bool IsMovementTutorialActive { get; set; }
	#endregion
	#region Mission End Variables
	/// <summary>
	/// None outside the end screen. MissionComplete and MissionFailed set Completed or Failed,
	/// which makes Update's else branch run the end-screen progress bar.
	/// </summary>
	private MissionEndStates MissionEndState = MissionEndStates.None;
	private float MissionEndScreenTime;
	/// <summary>
	/// Seconds of unscaled time that the end-screen progress bar takes to fill before the overlays
	/// are hidden.
	/// </summary>
	private const float MissionEndScreenDisplayTime = 5f;
	public List<GameObject> MissionEndDisableOverlays = new List<GameObject>();
	public List<UIWidget> MissionEndProgressBar = new List<UIWidget>();

	/// <summary>
	/// One list per star. MissionComplete points each list's TweenColor entries from the dim colour
	/// to the bright one when the rating reaches that star, and the other way otherwise.
	/// </summary>
	public List<UITweener> Star0Tweens = new List<UITweener>();
	public List<UITweener> Star1Tweens = new List<UITweener>();
	public List<UITweener> Star2Tweens = new List<UITweener>();

	public List<UILabel> EndMessages = new List<UILabel>();
	public List<UITweener> MessageTweens = new List<UITweener>();
	#endregion
	#region Trophy Storage
	private bool CachedHasAttemptedAnyMissions = false;
	/// <summary>
	/// HasAttemptedAnyMissions recomputes the cached answer whenever this flag is false.
	/// </summary>
	private bool HasCachedAnyMissionsBeenSet = false;
	#endregion

	#region Autoset Fixer Functions
	/// <summary>
	/// Editor-only context menu action that snaps map 0 collectable spawn points onto the ground.
	/// It casts a ray down from 3 units above each point with a range of 30 and places the point
	/// 1.5 units above the hit. For example, a point at y 10 over ground at y 8 casts from y 13,
	/// hits at 8 and becomes y 9.5. Points with no hit are left unchanged.
	/// </summary>
	[ContextMenu("Fix Collectable Ground Alignment (Map 0)")]
	public void FixCollectableAlignmentsMap0()
	{
		for (int i = 0; i < Modes.Count; i++)
		{
			for (int j = 0; j < Modes[i].Missions.Count; j++)
			{
				MissionData ActiveMissionData = Modes[i].Missions[j];
				if (ActiveMissionData.MapId == 0)
				{
					for (int k = 0; k < ActiveMissionData.ItemSpawnLocations.Count; k++)
					{
						Vector3 ActivePosition = ActiveMissionData.ItemSpawnLocations[k];
						RaycastHit Hit = new RaycastHit();
						if (Physics.Raycast(ActivePosition + Vector3.up * 3f, Vector3.down, out Hit, 30f))
						{
							ActiveMissionData.ItemSpawnLocations[k] = Hit.point + Vector3.up * 1.5f;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same as the map 0 version, but the ray starts 30 units above each point and reaches 150
	/// units. Points far above or below the ground of map 1 can still be snapped.
	/// </summary>
	[ContextMenu("Fix Collectable Ground Alignment (Map 1)")]
	public void FixCollectableAlignmentsMap1()
	{
		for (int i = 0; i < Modes.Count; i++)
		{
			for (int j = 0; j < Modes[i].Missions.Count; j++)
			{
				MissionData ActiveMissionData = Modes[i].Missions[j];
				if (ActiveMissionData.MapId == 1)
				{
					for (int k = 0; k < ActiveMissionData.ItemSpawnLocations.Count; k++)
					{
						Vector3 ActivePosition = ActiveMissionData.ItemSpawnLocations[k];
						RaycastHit Hit = new RaycastHit();
						if (Physics.Raycast(ActivePosition + Vector3.up * 30f, Vector3.down, out Hit, 150f))
						{
							ActiveMissionData.ItemSpawnLocations[k] = Hit.point + Vector3.up * 1.5f;
						}
					}
				}
			}
		}
	}
	#endregion
	#region Unity Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}
	#endregion
	#region Screen Control Functions
	/// <summary>
	/// Alpha is reset to 0 even if the brief was already showing, so each new message fades in from
	/// nothing.
	/// </summary>
	public void ShowMissionBrief(string Message)
	{
		MissionBriefContainer.alpha = 0f;
		MissionBriefLabel.text = Message;
		IsMissionBriefWantedVisible = true;
	}
	/// <summary>
	/// With DoFade false the brief vanishes at once; otherwise Update fades it out.
	/// </summary>
	public void HideMissionBrief(bool DoFade = true)
	{
		if (!DoFade)
			MissionBriefContainer.alpha = 0f;
		IsMissionBriefWantedVisible = false;
	}
	public void ShowArrow()
	{
		ArrowContainer.alpha = 0f;
		IsArrowWantedVisible = true;
	}
	public void HideArrow(bool DoFade = true)
	{
		if (!DoFade)
			ArrowContainer.alpha = 0f;
		IsArrowWantedVisible = false;
	}
	/// <summary>
	/// Both meters are reset, but Update fades in only the one that matches the active mission
	/// type.
	/// </summary>
	public void ShowObjectiveMeter()
	{
		ObjectiveMeterContainer.alpha = 0f;
		SpookMeterObjectiveMeterContainer.alpha = 0f;
		IsObjectMeterWantedVisible = true;
	}
	public void HideObjectiveMeter(bool DoFade = true)
	{
		if (!DoFade)
		{
			ObjectiveMeterContainer.alpha = 0f;
			SpookMeterObjectiveMeterContainer.alpha = 0f;
		}
		IsObjectMeterWantedVisible = false;
	}
	#endregion
	#region Mission Mechanics
	/// <summary>
	/// Only the in-mission branch runs while playing. The end-screen branch runs only when not in a
	/// mission and MissionEndState is set.
	/// </summary>
	private void Update()
	{
		if (ScreenManager.Instance.IsIngame() && IsActiveInMission)
		{
			MissionData ActiveMissionData = GetMissionData();

			ActiveTimeInMission += Time.deltaTime;

			// FollowFar missions show their movement hint at once, using the mission's MiniBrief.
			// Literal backslash-n sequences in the data become real line breaks.
			if(!HasPlayerTouchedControlsInLevel && !IsMovementTutorialActive && ActiveMissionData.MissionType == MissionTypes.FollowFar)
			{
				IsMovementTutorialActive = true;
				NGUITools.SetActive(MovementTutorialMessage, true);
				MovementTutorialLabel.text = ActiveMissionData.MiniBrief.Replace("\\n", "\n");
			}
			else if(!HasPlayerTouchedControlsInLevel && !IsMovementTutorialActive && ActiveMissionData.ActiveAIVehicle != null && ActiveTimeInMission >= 20f)
			{
				// Other missions with an AI vehicle show a plain "Go!" hint only after 20 seconds
				// in the mission without the player touching the controls, and log that it was
				// shown.
				IsMovementTutorialActive = true;
				NGUITools.SetActive(MovementTutorialMessage, true);
				MovementTutorialLabel.text = "[FFFF00]Go![-]";
				GoogleAnalytics.Instance.LogEvent("Movement Tutorial Displayed", "Mode: " + ActiveModeId, "Mission: " + ActiveMissionId);
			}


			// Each fade moves alpha by the frame's scaled delta time, so going from 0 to 1 takes
			// about one second.
			if (IsMissionBriefWantedVisible && MissionBriefContainer.alpha < 1f)
			{
				MissionBriefContainer.alpha += Time.deltaTime;
			}
			else if(!IsMissionBriefWantedVisible && MissionBriefContainer.alpha > 0f)
			{
				MissionBriefContainer.alpha -= Time.deltaTime;
			}

			// The meter is picked by mission type so that only the visible meter is faded in or
			// out.
			UIWidget ShownMeter = ActiveMissionData.MissionType == MissionTypes.FollowFar ? SpookMeterObjectiveMeterContainer : ObjectiveMeterContainer;
			if(IsObjectMeterWantedVisible && ShownMeter.alpha < 1f)
			{
				if (ActiveMissionData.MissionType == MissionTypes.FollowFar)
					SpookMeterObjectiveMeterContainer.alpha += Time.deltaTime;
				else
					ObjectiveMeterContainer.alpha += Time.deltaTime;
			}
			else if(!IsObjectMeterWantedVisible && ShownMeter.alpha > 0f)
			{
				if (ActiveMissionData.MissionType == MissionTypes.FollowFar)
					SpookMeterObjectiveMeterContainer.alpha -= Time.deltaTime;
				else
					ObjectiveMeterContainer.alpha -= Time.deltaTime;
			}

			if (IsArrowWantedVisible && ArrowContainer.alpha < 1f)
			{
				ArrowContainer.alpha += Time.deltaTime;
			}
			else if (!IsArrowWantedVisible && ArrowContainer.alpha > 0f)
			{
				ArrowContainer.alpha -= Time.deltaTime;
			}

			// Lost check for Collect missions, which runs only until the player is marked lost. It
			// finds the nearest active collectable. If there is one, the player is at least 300
			// units from every map edge along z, and the item is 300 or more units away, the
			// mission switches to guided mode. The arrow is shown, a brief tells the player to
			// follow it, the event is logged and the arrow tween replays.
			if (ActiveMissionData.MissionType == MissionTypes.Collect && !ActiveCollectFarFromItems)
			{
				int ClosestCollectable = GetClosestCollectable();
				if (ClosestCollectable >= 0)
				{
					Vector3 ActivePlayerPosition = VehicleManager.Instance.GetActiveVehicle().BikeScript.transform.position;
					float HalfMapSize = VehicleManager.Instance.GetActiveVehicle().BikeScript.MapSize / 2f;
					// Example: with MapSize 2000 the half size is 1000, so the check applies only
					// while the player's z lies strictly between -700 and 700.
					if (ActivePlayerPosition.z < (HalfMapSize - 300f) && ActivePlayerPosition.z > (-HalfMapSize + 300f))
					{
						float DistanceToClosestItem = Vector3.Distance(ActivePlayerPosition, ActiveMissionData.ActiveItems[ClosestCollectable].transform.position);
						if (DistanceToClosestItem >= 300f)
						{
							ActiveCollectFarFromItems = true;
							ArrowContainer.cachedGameObject.SetActive(ActiveCollectFarFromItems);
							ShowMissionBrief("Where are you going?! [FFFF00]Follow the GPS[-] to the nearest collectable!");
							GoogleAnalytics.Instance.LogEvent("Collectable Mission Got Lost", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Collected " + ActiveMissionItemsCollected);
							ArrowTween.ResetToBeginning();
							ArrowTween.PlayForward();
						}
					}
				}
			}

			// The bar runs every frame for every type except a Collect mission that is not in lost
			// mode. There, OnCollectableCollected updates the bar on each pickup instead.
			if(!(ActiveMissionData.MissionType == MissionTypes.Collect && !ActiveCollectFarFromItems))
				UpdateObjectiveBar();
		}
		else if (MissionEndState != MissionEndStates.None)
		{
			// The timer uses unscaled time and is clamped to the display time, so it still
			// advances when the time scale is 0.
			MissionEndScreenTime = (MissionEndScreenTime + Time.unscaledDeltaTime >= MissionEndScreenDisplayTime) ? MissionEndScreenDisplayTime : MissionEndScreenTime + Time.unscaledDeltaTime;
			foreach (UIWidget Widget in MissionEndProgressBar)
			{
				// Sets the bar's right anchor to the elapsed fraction; for example, 2.5 seconds of
				// 5 fills it halfway.
				Widget.rightAnchor.Set(MissionEndScreenTime / MissionEndScreenDisplayTime, 0f);
				Widget.ResetAndUpdateAnchors();
			}
			// Once the bar is full, the end overlays are hidden and the end state returns to None.
			if (MissionEndScreenTime >= MissionEndScreenDisplayTime)
			{
				foreach (GameObject Item in MissionEndDisableOverlays)
				{
					Item.SetActive(false);
					MissionEndState = MissionEndStates.None;
				}
			}
		}
	}
	/// <summary>
	/// Updates the arrow rotation and target distance, computes a 0 to 1 bar value and label for
	/// the active mission type, then writes the bar and raises completion or failure. Both end
	/// calls clear IsActiveInMission, so the early return below stops later frames from ending the
	/// mission again.
	/// </summary>
	public void UpdateObjectiveBar()
	{
		if (!IsActiveInMission)
			return;
		Vector3 TargetRotation = Vector3.zero;
		float TargetDistance = 0f;
		// Only the yaw-like direction is used; it becomes the arrow's z rotation in screen space.
		GetTargetValues(out TargetDistance, out TargetRotation.z);

		ArrowTransform.localEulerAngles = TargetRotation;
		ActiveMissionTargetDistance = TargetDistance;
		MissionData ActiveMissionData = GetMissionData();

		float ObjectiveBarPercentage = 0f;
		bool HasObjectiveBeenComplete = false;
		bool HasObjectiveBeenFailed = false;
		string ObjectiveBarMessage = string.Empty;
		switch(ActiveMissionData.MissionType)
		{
			case MissionTypes.Collect:
				{
					// Fraction collected out of all spawn points; for example, 3 of 8 gives 0.375.
					// The objective completes when the fraction reaches 1.
					ObjectiveBarPercentage = Mathf.Clamp01((float)ActiveMissionItemsCollected / ActiveMissionData.ItemSpawnLocations.Count);
					ObjectMeterLabel.text = ActiveMissionData.ObjectiveBarText + " (" + ActiveMissionItemsCollected + " / " + ActiveMissionData.ItemSpawnLocations.Count + ")";
					if (ObjectiveBarPercentage >= 1f)
						HasObjectiveBeenComplete = true;
				}
				break;
			case MissionTypes.DriveToDestination:
				{
					// The bar shows remaining distance over starting distance, so it shrinks as
					// the player approaches. The objective completes within 10 units. It fails
					// once the distance exceeds 1.5 times the start; for example, a 400 unit start
					// fails beyond 600.
					ObjectiveBarPercentage = Mathf.Clamp01(ActiveMissionTargetDistance / ActiveMissionInitialDistance);
					ObjectMeterLabel.text = ActiveMissionData.ObjectiveBarText + " (" + ActiveMissionTargetDistance.ToString("F0") + "m)";
					if (ActiveMissionTargetDistance <= 10f)
						HasObjectiveBeenComplete = true;
					if ((ActiveMissionTargetDistance / ActiveMissionInitialDistance) > 1.5f)
						HasObjectiveBeenFailed = true;
				}
				break;
			case MissionTypes.Escort:
				{
					// Closeness runs from 1 at the target to 0 at 150 units or more; for example,
					// 60 units gives 0.6, labelled "Mid". The score keeps the lowest value seen.
					// Reaching 0 fails the mission, and the AI vehicle reaching its destination
					// completes it.
					ObjectiveBarPercentage = 1f - Mathf.Clamp01(ActiveMissionTargetDistance / 150f);
					if (ObjectiveBarPercentage < ActiveMissionScorePercent)
						ActiveMissionScorePercent = ObjectiveBarPercentage;
					if (ObjectiveBarPercentage <= 0f)
						ObjectiveBarMessage = "Mission Failed!";
					else if (ObjectiveBarPercentage < 0.2f)
						ObjectiveBarMessage = "Very Far";
					else if (ObjectiveBarPercentage < 0.5f)
						ObjectiveBarMessage = "Far";
					else if (ObjectiveBarPercentage < 0.7f)
						ObjectiveBarMessage = "Mid";
					else
						ObjectiveBarMessage = "Near";
					ObjectMeterLabel.text = ActiveMissionData.ObjectiveBarText + " (" + ObjectiveBarMessage + ")";

					if (ObjectiveBarPercentage <= 0f)
						HasObjectiveBeenFailed = true;
					if (ActiveMissionData.ActiveAIVehicle.HasReachedDestination)
						HasObjectiveBeenComplete = true;
				}
				break;
			case MissionTypes.FollowDestroy:
				{
					// Remaining health fraction of the target. For example, 30 damage of a
					// TargetDamage of 120 gives 0.75. The objective completes when the damage
					// reaches TargetDamage.
					ObjectiveBarPercentage = 1f - Mathf.Clamp01(ActiveMissionData.ActiveAIVehicle.DamageAmount / ActiveMissionData.TargetDamage);
					ObjectMeterLabel.text = ActiveMissionData.ObjectiveBarText;

					if (ObjectiveBarPercentage <= 0f)
						HasObjectiveBeenComplete = true;
				}
				break;
			case MissionTypes.FollowFar:
				{
					// Closeness rises as the distance falls: 180 units or more gives 0, 27 units
					// or less gives 1, and 103.5 units gives (0.575 - 1) / (0.15 - 1) = 0.5.
					// Either end of the meter fails the mission.
					ObjectiveBarPercentage = Mathf.InverseLerp(1f, 0.15f, ActiveMissionTargetDistance / 180f);

					// The score uses the distance to the nearer end of the meter, min(p, 1 - p),
					// so staying in the middle keeps it at 0.5. For example, p of 0.8 lowers the
					// score to 0.2.
					if (ObjectiveBarPercentage >= 0.5f)
					{
						if (ActiveMissionScorePercent > (1f - ObjectiveBarPercentage))
							ActiveMissionScorePercent = (1f - ObjectiveBarPercentage);
					}
					else if (ActiveMissionScorePercent > ObjectiveBarPercentage)
						ActiveMissionScorePercent = ObjectiveBarPercentage;
					
					if (ObjectiveBarPercentage >= 1f)
						ObjectiveBarMessage = "Cover blown!";
					else if (ObjectiveBarPercentage > 0.9f)
						ObjectiveBarMessage = "Very close!";
					else if (ObjectiveBarPercentage > 0.75f)
						ObjectiveBarMessage = "Close";
					else if (ObjectiveBarPercentage > 0.25f)
						ObjectiveBarMessage = "Good";
					else if (ObjectiveBarPercentage > 0.1f)
						ObjectiveBarMessage = "Far";
					else if (ObjectiveBarPercentage > 0f)
						ObjectiveBarMessage = "Very far!";
					else
						ObjectiveBarMessage = "Target lost!";

					SpookMeterObjectiveMeterLabel.text = ActiveMissionData.ObjectiveBarText + " (" + ObjectiveBarMessage + ")";
					// Both FollowFar failures call OnMissionFailed themselves with a specific
					// message and log a reason, then return. This skips the bar write and the
					// generic failure call at the end.
					if (ObjectiveBarPercentage <= 0f)
					{
						HasObjectiveBeenFailed = true;
						OnMissionFailed(true, "[b][FF0000]You lost the suspect![-][/b]\n\nDon't get too far from the [FFFF00][b]target vehicle[/b][-]! Keep the spook meter centered in the green zone!");
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Too far from target");
						return;
					}
					if (ObjectiveBarPercentage >= 1f)
					{
						HasObjectiveBeenFailed = true;
						OnMissionFailed(true, "[b][FF0000]You spooked the suspect![-][/b]\n\nDon't get too close to the [FFFF00][b]target vehicle[/b][-]! Keep the spook meter centered in the green zone!");
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Too close to target");
						return;
					}
					if (ActiveMissionData.ActiveAIVehicle.HasReachedDestination)
						HasObjectiveBeenComplete = true;
				}
				break;
			case MissionTypes.FollowNear:
				{
					// Same scheme as Escort but over 100 units; for example, 30 units gives 0.7,
					// labelled "Near".
					ObjectiveBarPercentage = 1f - Mathf.Clamp01(ActiveMissionTargetDistance / 100f);
					if (ObjectiveBarPercentage < ActiveMissionScorePercent)
						ActiveMissionScorePercent = ObjectiveBarPercentage;
					if (ObjectiveBarPercentage <= 0f)
						ObjectiveBarMessage = "Mission Failed!";
					else if (ObjectiveBarPercentage < 0.2f)
						ObjectiveBarMessage = "Very Far";
					else if (ObjectiveBarPercentage < 0.5f)
						ObjectiveBarMessage = "Far";
					else if (ObjectiveBarPercentage < 0.7f)
						ObjectiveBarMessage = "Mid";
					else
						ObjectiveBarMessage = "Near";
					ObjectMeterLabel.text = ActiveMissionData.ObjectiveBarText + " (" + ObjectiveBarMessage + ")";

					if (ObjectiveBarPercentage <= 0f)
						HasObjectiveBeenFailed = true;
					if (ActiveMissionData.ActiveAIVehicle.HasReachedDestination)
						HasObjectiveBeenComplete = true;
				}
				break;
		}
		// The inner bar's right anchor is set to the bar value with a fixed -5 offset, then
		// re-resolved so that the width updates this frame.
		if (ActiveMissionData.MissionType == MissionTypes.FollowFar)
		{
			SpookMeterObjectiveMeterInnerBar.rightAnchor.Set(ObjectiveBarPercentage, -5f);
			SpookMeterObjectiveMeterInnerBar.ResetAndUpdateAnchors();
		}
		else
		{
			ObjectiveMeterInnerBar.rightAnchor.Set(ObjectiveBarPercentage, -5f);
			ObjectiveMeterInnerBar.ResetAndUpdateAnchors();
		}
		if (HasObjectiveBeenComplete)
		{
			OnMissionComplete();
		}
		if (HasObjectiveBeenFailed)
		{
			OnMissionFailed(true, string.Empty);
		}
	}
	/// <summary>
	/// Linear search of the active mission's blacklisted traffic prefab ids. It returns false when
	/// the list is empty.
	/// </summary>
	public bool IsCarBlacklisted(int VehicleId)
	{
		MissionData ActiveMissionData = GetMissionData();
		for (int i = 0; i < ActiveMissionData.BlacklistedTrafficPrefabIds.Count; i++)
		{
			if (ActiveMissionData.BlacklistedTrafficPrefabIds[i] == VehicleId)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Returns the index into ActiveItems of the nearest item whose GameObject is active, or -1
	/// when none is active. For Collect missions, OnMissionStart adds one item per spawn location
	/// in order, so the same index also addresses ItemSpawnLocations, which GetTargetValues relies
	/// on.
	/// </summary>
	public int GetClosestCollectable()
	{
		Vector3 ActivePosition = VehicleManager.Instance.GetActiveVehicle().BikeScript.transform.position;
		MissionData ActiveMissionData = GetMissionData();

		// A negative NearestDistance marks that no candidate has been found yet, so the first
		// active item is always taken.
		float NearestDistance = -1;
		int NearestIndex = -1;
		for (int i = 0; i < ActiveMissionData.ActiveItems.Count; i++)
		{
			if (ActiveMissionData.ActiveItems[i].activeSelf)
			{
				float ActiveDistance = Vector3.Distance(ActivePosition, ActiveMissionData.ActiveItems[i].transform.position);
				if (NearestDistance < 0 || ActiveDistance < NearestDistance)
				{
					NearestDistance = ActiveDistance;
					NearestIndex = i;
				}
			}
		}
		return NearestIndex;
	}
	#endregion
	#region Mission Starting Functions
	/// <summary>
	/// Resets per-mission state, spawns what the mission type needs, records the starting distance
	/// and draws the bar once. It needs the active ids set and the player vehicle present, because
	/// GetTargetValues reads it.
	/// </summary>
	public void OnMissionStart()
	{
		IsActiveInMission = true;
		ActiveCollectFarFromItems = false;
		ActiveTimeInMission = 0f;
		// The score starts at its maximum so that the first measurement can only lower it.
		ActiveMissionScorePercent = 1f;
		HasPlayerTouchedControlsInLevel = false;
		IsMovementTutorialActive = false;
		NGUITools.SetActive(MovementTutorialMessage, false);

		MissionData ActiveMissionData = GetMissionData();

		switch(ActiveMissionData.MissionType)
		{
			case MissionTypes.Collect:
				{
					ArrowContainer.cachedGameObject.SetActive(false);
					// The ActiveItems list lives on the shared MissionData, so it is created once
					// and then cleared on each start.
					if (ActiveMissionData.ActiveItems == null)
						ActiveMissionData.ActiveItems = new List<GameObject>();
					else
						ActiveMissionData.ActiveItems.Clear();
					for (int i = 0; i < ActiveMissionData.ItemSpawnLocations.Count; i++)
					{
						// Each spawn location gets one template chosen at random. The integer
						// Random.Range excludes its upper bound, so any index from 0 to Count - 1
						// can be picked.
						ActiveMissionData.ActiveItems.Add(Instantiate(ActiveMissionData.ItemSpawnTemplate[UnityEngine.Random.Range(0, ActiveMissionData.ItemSpawnTemplate.Count)], ActiveMissionData.ItemSpawnLocations[i], Quaternion.identity));
					}
				}
				break;
			case MissionTypes.DriveToDestination:
				{
					ArrowContainer.cachedGameObject.SetActive(true);
					if (ActiveMissionData.ActiveItems == null)
						ActiveMissionData.ActiveItems = new List<GameObject>();
					else
						ActiveMissionData.ActiveItems.Clear();
					// Every template is instantiated at the single target location with that
					// template's own rotation, and the arrow is shown.
					for (int i = 0; i < ActiveMissionData.ItemSpawnTemplate.Count; i++)
					{
						ActiveMissionData.ActiveItems.Add(Instantiate(ActiveMissionData.ItemSpawnTemplate[i], ActiveMissionData.TargetLocation, ActiveMissionData.ItemSpawnTemplate[i].transform.rotation));
					}
				}
				break;
			case MissionTypes.FollowFar:
			case MissionTypes.FollowNear:
			case MissionTypes.Escort:
				{
					// The follower types hide the arrow. The AI vehicle is spawned from its
					// template, tinted, and registered with the traffic lane manager.
					ArrowContainer.cachedGameObject.SetActive(false);
					ActiveMissionData.ActiveAIVehicle = Instantiate(ActiveMissionData.AIVehicleTemplate).GetComponent<NavAgentTest>();
					ActiveMissionData.ActiveAIVehicle.SetVehicleColour(ActiveMissionData.AIVehicleColour);
					TrafficLaneManager.Instance.SetActiveAIVehicle(ActiveMissionData.ActiveAIVehicle.transform);
				}
				break;
			case MissionTypes.FollowDestroy:
				{
					// FollowDestroy spawns its AI vehicle the same way but shows the arrow.
					ArrowContainer.cachedGameObject.SetActive(true);
					ActiveMissionData.ActiveAIVehicle = Instantiate(ActiveMissionData.AIVehicleTemplate).GetComponent<NavAgentTest>();
					ActiveMissionData.ActiveAIVehicle.SetVehicleColour(ActiveMissionData.AIVehicleColour);
					TrafficLaneManager.Instance.SetActiveAIVehicle(ActiveMissionData.ActiveAIVehicle.transform);
				}
				break;
		}
		if(ActiveModeId == 1 && ActiveMissionId == 17)
		{
			TrafficLaneManager.Instance.CloseIntersection(38);
		}
		// Measured after spawning and before the first bar update, so a DriveToDestination bar
		// starts at 1.
		GetTargetValues(out ActiveMissionInitialDistance);
		UpdateObjectiveBar();
	}
	#endregion
	#region Mission Resets
	/// <summary>
	/// Unregisters the AI vehicle from the traffic lane manager, destroys the items or AI vehicle
	/// spawned for the active mission type, and zeroes the per-mission counters and distances.
	/// </summary>
	public void OnMissionEnd()
	{
		MissionData ActiveMissionData = GetMissionData();
		TrafficLaneManager.Instance.SetActiveAIVehicle(null);
		switch (ActiveMissionData.MissionType)
		{
			case MissionTypes.Collect:
				if(ActiveMissionData.ActiveItems != null)
				{
					foreach(GameObject Item in ActiveMissionData.ActiveItems)
					{
						Destroy(Item);
					}
				}
				break;
			case MissionTypes.DriveToDestination:
				if (ActiveMissionData.ActiveItems != null)
				{
					foreach (GameObject Item in ActiveMissionData.ActiveItems)
					{
						Destroy(Item);
					}
				}
				break;
			case MissionTypes.FollowFar:
			case MissionTypes.FollowDestroy:
			case MissionTypes.FollowNear:
			case MissionTypes.Escort:
				{
					if(ActiveMissionData.ActiveAIVehicle != null)
					{
						Destroy(ActiveMissionData.ActiveAIVehicle.gameObject);
					}
				}
				break;
		}
		ActiveMissionItemsCollected = 0;
		ActiveMissionTargetDistance = 0f;
		ActiveMissionInitialDistance = 0f;
		ActiveMissionWantedDirection = Vector3.zero;
	}
	#endregion
	#region Mission End States
	public enum MissionEndStates
	{
		Completed,
		Failed,
		None
	}
	/// <summary>
	/// Clears IsActiveInMission at once so that Update stops measuring, then finishes in a
	/// coroutine.
	/// </summary>
	public void OnMissionComplete(bool DoSlowMotion = true)
	{
		IsActiveInMission = false;
		StartCoroutine(FadeOutLevelComplete(DoSlowMotion));
	}
	/// <summary>
	/// Slow motion lowers timeScale linearly at half its starting value per unscaled second, so
	/// from 1 it reaches 0 in 2 seconds. fixedDeltaTime shrinks in proportion so that physics steps
	/// match. Once time is stopped, MissionComplete runs and both values are restored. Without slow
	/// motion, MissionComplete runs at once.
	/// </summary>
	private IEnumerator FadeOutLevelComplete(bool DoSlowMotion = true)
	{
		if(DoSlowMotion)
		{
			float OriginalFixedDeltaTime = Time.fixedDeltaTime;
			float EndSpeed = Time.timeScale / 2f;
			while (Time.timeScale > 0f)
			{
				// Clamping at 0 lets the loop end exactly on a stopped time scale.
				Time.timeScale = (Time.timeScale - (Time.unscaledDeltaTime * EndSpeed) <= 0f) ? 0f : Time.timeScale - (Time.unscaledDeltaTime * EndSpeed);
				Time.fixedDeltaTime = Time.timeScale * OriginalFixedDeltaTime;
				yield return null;
			}
			MissionComplete();
			Time.timeScale = 1f;
			Time.fixedDeltaTime = OriginalFixedDeltaTime;
		}
		else
			MissionComplete();
	}

	/// <summary>
	/// Seconds the player would have needed to save to earn one more star; 0 at 3 stars and for the
	/// distance-scored mission types.
	/// </summary>
	public float LastTimeNeededForBetterStarRating { get; set; }
	public int LastStarRating { get; set; }
	/// <summary>
	/// Scores stars, shows the end overlays and star tweens, fills the end messages, counts a pass,
	/// and saves a better rating before cleaning up the level.
	/// </summary>
	private void MissionComplete()
	{
		MissionData ActiveMissionData = GetMissionData();

		MissionEndScreenTime = 0f;
		MissionEndState = MissionEndStates.Completed;

		switch(ActiveMissionData.MissionType)
		{
			case MissionTypes.Collect:
			case MissionTypes.FollowDestroy:
			case MissionTypes.DriveToDestination:
				{
					// Time-based scoring, where TimesForStarRewards[1] is the 3-star limit and [0]
					// the 2-star limit. With limits 90 and 60: 45 seconds gives 3 stars; 75
					// seconds gives 2 stars with 15 seconds to save; 100 seconds gives 1 star with
					// 10 seconds to save.
					if (ActiveTimeInMission <= ActiveMissionData.TimesForStarRewards[1])
					{
						LastStarRating = 3;
						LastTimeNeededForBetterStarRating = 0f;
					}
					else if (ActiveTimeInMission <= ActiveMissionData.TimesForStarRewards[0])
					{
						LastStarRating = 2;
						LastTimeNeededForBetterStarRating = ActiveTimeInMission - ActiveMissionData.TimesForStarRewards[1];
					}
					else
					{
						LastStarRating = 1;
						LastTimeNeededForBetterStarRating = ActiveTimeInMission - ActiveMissionData.TimesForStarRewards[0];
					}
				}
				break;
			case MissionTypes.Escort:
			case MissionTypes.FollowFar:
			case MissionTypes.FollowNear:
				{
					// Scoring on the worst closeness kept during the mission. For example, an
					// Escort whose worst distance was 100 units scores 1 - 100/150 = 0.33, giving
					// 3 stars. A FollowNear at 90 units scores 0.1, giving 1 star.
					if(ActiveMissionScorePercent >= 0.3f)
					{
						LastStarRating = 3;
					}
					else if(ActiveMissionScorePercent >= 0.15f)
					{
						LastStarRating = 2;
					}
					else
					{
						LastStarRating = 1;
					}
					LastTimeNeededForBetterStarRating = 0f;
				}
				break;
		}
		foreach (GameObject Item in MissionEndDisableOverlays)
		{
			Item.SetActive(true);
		}
		// Both star colours share the same RGB and differ only in alpha, 1 for earned and 0.2 for
		// unearned.
		Color EnabledColor = new Color(1f, 0.6431f, 0f, 1f);
		Color DisabledColor = new Color(1f, 0.6431f, 0f, 0.2f);
		// For star n, TweenColor entries animate from dim to bright when the rating is at least n,
		// and from bright to dim otherwise. The exact type check skips subclasses of TweenColor.
		// Every tween in the list is replayed from the start.
		foreach (UITweener Widget in Star0Tweens)
		{
			if(Widget.GetType() == typeof(TweenColor))
			{
				(Widget as TweenColor).from = (LastStarRating >= 1) ? DisabledColor : EnabledColor;
				(Widget as TweenColor).to = (LastStarRating >= 1) ? EnabledColor : DisabledColor;
			}
			Widget.ResetToBeginning();
			Widget.PlayForward();
		}
		foreach (UITweener Widget in Star1Tweens)
		{
			if (Widget.GetType() == typeof(TweenColor))
			{
				(Widget as TweenColor).from = (LastStarRating >= 2) ? DisabledColor : EnabledColor;
				(Widget as TweenColor).to = (LastStarRating >= 2) ? EnabledColor : DisabledColor;
			}
			Widget.ResetToBeginning();
			Widget.PlayForward();
		}
		foreach (UITweener Widget in Star2Tweens)
		{
			if (Widget.GetType() == typeof(TweenColor))
			{
				(Widget as TweenColor).from = (LastStarRating >= 3) ? DisabledColor : EnabledColor;
				(Widget as TweenColor).to = (LastStarRating >= 3) ? EnabledColor : DisabledColor;
			}
			Widget.ResetToBeginning();
			Widget.PlayForward();
		}

		foreach(UILabel EndMessage in EndMessages)
		{
			// Runs after LastStarRating and LastTimeNeededForBetterStarRating are set, since the
			// message depends on both.
			EndMessage.text = GetSuccessEndMessage(ActiveMissionData);
		}
		foreach(UITweener EndTween in MessageTweens)
		{
			EndTween.ResetToBeginning();
			EndTween.PlayForward();
		}

		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.MissionComplete, true);
		
		GoogleAnalytics.Instance.LogEvent("Mission Complete", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, LastStarRating + " stars earned");
		IncTotalPasses();

		// Star totals for the mode are read before and after saving the rating. Crossing 8 shows
		// the unlock popup, sets the saved level-select page to 1 and saves it. SetStarRating only
		// raises ratings, so the total cannot drop.
		int PreMissionStarRating = GetObtainedStarCount(ActiveModeId);
		SetStarRating(ActiveModeId, ActiveMissionId, LastStarRating);
		int PostMissionStarRating = GetObtainedStarCount(ActiveModeId);
		if(PreMissionStarRating < 8 && PostMissionStarRating >= 8)
		{
			MessagePopupManager.Instance.ShowMessage("New levels unlocked!", "You've earned enough stars to play the next set of missions!");
			SaveDataManager.Instance.PlayerModes[ActiveModeId].LastViewedPage = 1;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Modes);
		}
		GameManager.Instance.CleanupLevel();
	}
	/// <summary>
	/// Clears IsActiveInMission at once, then finishes in a coroutine. An empty CustomFailMessage
	/// selects the default message for the mission type.
	/// </summary>
	public void OnMissionFailed(bool DoSlowMotion = true, string CustomFailMessage = "")
	{
		IsActiveInMission = false;
		StartCoroutine(FadeOutLevelFailed(DoSlowMotion, CustomFailMessage));
	}
	private IEnumerator FadeOutLevelFailed(bool DoSlowMotion = true, string CustomFailMessage = "")
	{
		if (DoSlowMotion)
		{
			float OriginalFixedDeltaTime = Time.fixedDeltaTime;
			// Same slow-down as on completion, but at a third of the starting scale per second, so
			// from 1 it reaches 0 in 3 seconds.
			float EndSpeed = Time.timeScale / 3f;
			while (Time.timeScale > 0f)
			{
				Time.timeScale = (Time.timeScale - (Time.unscaledDeltaTime * EndSpeed) <= 0f) ? 0f : Time.timeScale - (Time.unscaledDeltaTime * EndSpeed);
				Time.fixedDeltaTime = Time.timeScale * OriginalFixedDeltaTime;
				yield return null;
			}
			MissionFailed(CustomFailMessage);
			Time.timeScale = 1f;
			Time.fixedDeltaTime = OriginalFixedDeltaTime;
		}
		else
			MissionFailed(CustomFailMessage);
	}
	/// <summary>
	/// The message is built before anything else, because building the default message also logs
	/// the failure reason. It then shows the overlays and message tweens, counts the fail and shows
	/// the failed screen.
	/// </summary>
	private void MissionFailed(string CustomFailMessage = "")
	{
		MissionData ActiveMissionData = GetMissionData();
		string FailMessage = GetFailEndMessage(ActiveMissionData, CustomFailMessage);
		
		MissionEndScreenTime = 0f;
		MissionEndState = MissionEndStates.Failed;
		foreach (GameObject Item in MissionEndDisableOverlays)
		{
			Item.SetActive(true);
		}
		foreach (UILabel EndMessage in EndMessages)
		{
			EndMessage.text = FailMessage;
		}
		foreach (UITweener EndTween in MessageTweens)
		{
			EndTween.ResetToBeginning();
			EndTween.PlayForward();
		}
		IncTotalFails();
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.MissionFailed, true);

		// Once this mission's saved fail count reaches 5, a popup offers a return to level select.
		// The flag is saved, so the popup is shown once per saved player data.
		if(GetTotalFails() >= 5 && !SaveDataManager.Instance.PlayerAnalytics.HasBeenToldAboutSkipping)
		{
			SaveDataManager.Instance.PlayerAnalytics.HasBeenToldAboutSkipping = true;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
			MessagePopupManager.Instance.ShowMessage("Having Trouble?", "If you're having trouble completing a mission you can skip it and play another level!", GameManager.Instance.GoLevelSelect5Fails, null, "Go to level selection", "No thanks");
			GoogleAnalytics.Instance.LogEvent("5 Level Fails", "Message Displayed", "Mode " + ActiveModeId + ", Mission " + ActiveMissionId);
		}
		GameManager.Instance.CleanupLevel();
	}
	#endregion
	#region Fail Ending Messages
	/// <summary>
	/// With an empty custom message, returns the default text for the mission type and logs a
	/// failure reason. A custom message is returned unchanged and nothing is logged here; FollowFar
	/// logs its own reason before calling.
	/// </summary>
	private string GetFailEndMessage(MissionData ActiveMissionData, string CustomEndMessage = "")
	{
		string Message = string.Empty;
		if(CustomEndMessage == string.Empty)
		{
			switch (ActiveMissionData.MissionType)
			{
				case MissionTypes.Collect:
					{
						Message = "[b][FF0000]Mission failed![-][/b]\n\nLook around for the [FFFF00][b]light beams[/b][-] to find the pickups and drive through them to collect them!";
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Too far from collectables");
					}
					break;
				case MissionTypes.DriveToDestination:
					{
						Message = "[b][FF0000]You drove the wrong way![-][/b]\n\nFollow the [FFFF00][b]GPS arrow[/b][-] to the destination!";
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Went wrong direction");
					}
					break;
				case MissionTypes.Escort:
					{
						Message = "[b][FF0000]You drove too far from the vehicle![-][/b]\n\nYour objective was to [FFFF00][b]follow the vehicle to its destination[/b][-]!";
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Too far from escort target");
					}
					break;
				case MissionTypes.FollowDestroy:
					{
						Message = "[b][FF0000]You lost the suspect![-][/b]\n\nDon't let the [FFFF00][b]suspect vehicle[/b][-] get away! Smash into them to damage their vehicle. Once their health drops to 0% the vehicle will stop!";
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Lost the suspect");
					}
					break;
				case MissionTypes.FollowFar:
					{
						Message = "[b][FF0000]You spooked the suspect![-][/b]\n\nDon't get too close or too far from the [FFFF00][b]target vehicle[/b][-]! Keep the spook meter centered in the green zone!";
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Too close or too far");
					}
					break;
				case MissionTypes.FollowNear:
					{
						Message = "[b][FF0000]You lost the suspect![-][/b]\n\nStay close to the [FFFF00][b]target vehicle[/b][-]! If you get too far away you will fail!";
						GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + Instance.ActiveModeId + ", Level: " + Instance.ActiveMissionId, "Too far from follow near target");
					}
					break;
			}
		}
		else
		{
			Message = CustomEndMessage;
		}
		return Message;
	}
	#endregion
	#region Success Ending Messages
	/// <summary>
	/// Picks a tip or praise line by mission type and LastStarRating. A rating outside 1 to 3
	/// leaves the message empty.
	/// </summary>
	private string GetSuccessEndMessage(MissionData ActiveMissionData)
	{
		string Message = string.Empty;

		switch (ActiveMissionData.MissionType)
		{
			case MissionTypes.Collect:
				{
					switch (LastStarRating)
					{
						case 1:
							{
								Message = "[b]Tip:[/b] Look for the [FFFF00][b]light beams[/b][-] to help find the pickups faster and earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 2:
							{
								Message = "[b]Tip:[/b] Collect the pickups [FFFF00][b]faster[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 3:
							{
								Message = "[b]Great job![/b] You collected all the pickups really fast and earned [FFFF00][b]3 stars[/b][-]!";
							}
							break;
					}
				}
				break;
			case MissionTypes.DriveToDestination:
				{
					switch (LastStarRating)
					{
						case 1:
							{
								Message = "[b]Tip:[/b] Use the [FFFF00][b]GPS arrow[/b][-] to help reach the destination faster and earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 2:
							{
								Message = "[b]Tip:[/b] Reach the destination [FFFF00][b]faster[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 3:
							{
								Message = "[b]Nice work![/b] You reached the destination quickly and earned [FFFF00][b]3 stars[/b][-]!";
							}
							break;
					}
				}
				break;
			case MissionTypes.Escort:
				{
					switch (LastStarRating)
					{
						case 1:
							{
								Message = "[b]Tip:[/b] Stay closer to the [FFFF00][b]escorted vehicle[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 2:
							{
								Message = "[b]Tip:[/b] Stay closer to the [FFFF00][b]escorted vehicle[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 3:
							{
								Message = "[b]Awesome![/b] You stuck close with the [FFFF00][b]escorted vehicle[/b][-] and earned [FFFF00][b]3 stars[/b][-]!";
							}
							break;
					}
				}
				break;
			case MissionTypes.FollowDestroy:
				{
					switch (LastStarRating)
					{
						case 1:
							{
								Message = "[b]Tip:[/b] Capture the suspect [FFFF00][b]faster[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 2:
							{
								Message = "[b]Tip:[/b] Capture the suspect [FFFF00][b]faster[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 3:
							{
								Message = "[b]Perfect![/b] You took down the suspect [FFFF00][b]amazingly quickly[/b][-] and earned [FFFF00][b]3 stars[/b][-]!";
							}
							break;
					}
				}
				break;
			case MissionTypes.FollowFar:
				{
					switch (LastStarRating)
					{
						case 1:
							{
								Message = "[b]Tip:[/b] Keep your distance in the [FFFF00][b]good zone[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 2:
							{
								Message = "[b]Tip:[/b] Keep your distance in the [FFFF00][b]good zone[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 3:
							{
								Message = "[b]Good work![/b] You followed the [FFFF00][b]target vehicle[/b][-] at a good distance and didn't arouse suspicion earning [FFFF00][b]3 stars[/b][-]!";
							}
							break;
					}
				}
				break;
			case MissionTypes.FollowNear:
				{
					switch (LastStarRating)
					{
						case 1:
							{
								Message = "[b]Tip:[/b] Stay closer to the [FFFF00][b]target vehicle[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 2:
							{
								Message = "[b]Tip:[/b] Stay closer to the [FFFF00][b]target vehicle[/b][-] to earn [FFFF00][b]more stars[/b][-]!";
							}
							break;
						case 3:
							{
								Message = "[b]Good job![/b] You stuck close with the [FFFF00][b]target vehicle[/b][-] and earned [FFFF00][b]3 stars[/b][-]!";
							}
							break;
					}
				}
				break;
		}
		if (LastTimeNeededForBetterStarRating > 0f)
		{
			// Under 5 seconds the time shows two decimals, so 3.456 becomes "3.46"; otherwise it
			// is whole seconds, so 12.7 becomes "13".
			Message += "\n\nIf you finished [FFFF00]" + ((LastTimeNeededForBetterStarRating < 5f) ? LastTimeNeededForBetterStarRating.ToString("F2") : LastTimeNeededForBetterStarRating.ToString("F0")) + "[-] seconds faster you would've earned an extra star!";
		}
		return Message;
	}
	#endregion
	#region Restart Fail/Menu Exit
	/// <summary>
	/// Mission ids of 24 or more show a coming-soon popup. Otherwise the next mission starts only
	/// if its StarsRequired is at most the stars earned in this mode; for example, it needs 8 and
	/// the player has 9. If not, a popup offers level select.
	/// </summary>
	public void NextLevel()
	{
		if(ActiveMissionId + 1 < 24)
		{
			if (GetStarsRequired(ActiveModeId, ActiveMissionId + 1) <= GetObtainedStarCount(ActiveModeId))
				GameManager.Instance.StartLevel(ActiveModeId, ActiveMissionId + 1);
			else
				MessagePopupManager.Instance.ShowMessage("Level Locked!", "Sorry but you haven't earned enough stars to move onto the next level, would you like to go back to the level selection?", GameManager.Instance.GoLevelSelect, null, "Yes", "No");
		}
		else
		{
			MessagePopupManager.Instance.ShowMessage("More levels coming soon!", "[FFFF00]The next level is not yet available![-]\nWe're adding more missions in future updates but for now you'll have to play another level!");
		}
	}
	/// <summary>
	/// Applies the same unlock check to the current mission before restarting it.
	/// </summary>
	public void RetryLevel()
	{
		if(GetStarsRequired(ActiveModeId, ActiveMissionId) <= GetObtainedStarCount(ActiveModeId))
			GameManager.Instance.StartLevel(ActiveModeId, ActiveMissionId);
		else
			MessagePopupManager.Instance.ShowMessage("Level Locked!", "Sorry but something went wrong! You don't have enough stars to play this level! Would you like to go back to the level selection?", GameManager.Instance.GoLevelSelect, null, "Yes", "No");
	}
	#endregion
	#region Collectable Pickup
	/// <summary>
	/// Counts a pickup and clears the lost flag. If the arrow is showing from lost mode, it hides
	/// the arrow and restores the mission brief. The bar update that follows may complete the
	/// mission.
	/// </summary>
	public void OnCollectableCollected()
	{
		MissionData ActiveMissionData = GetMissionData();
		SoundManager.Instance.PlaySound(SoundManager.SoundList.HighSelect, 1f, 1f, false);
		ActiveMissionItemsCollected++;
		ActiveCollectFarFromItems = false;
		if (ArrowContainer.cachedGameObject.activeSelf)
		{
			ArrowContainer.cachedGameObject.SetActive(false);
			ShowMissionBrief(ActiveMissionData.MissionBrief);
		}
		UpdateObjectiveBar();
	}
	#endregion
	#region Objective Arrow Update
	/// <summary>
	/// Convenience overload that discards the direction.
	/// </summary>
	public void GetTargetValues(out float TargetDistance)
	{
		float TargetDirection;
		GetTargetValues(out TargetDistance, out TargetDirection);
	}
	/// <summary>
	/// Finds the destination for the mission type and returns the straight-line distance and an
	/// arrow angle in degrees.
	/// </summary>
	public void GetTargetValues(out float TargetDistance, out float TargetDirection)
	{
		MissionData ActiveMissionData = GetMissionData();

		Transform ActiveVehicleTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;
		Vector3 ActivePosition = ActiveVehicleTransform.position;
		Vector3 ActiveDestination = Vector3.zero;

		switch (ActiveMissionData.MissionType)
		{
			case MissionTypes.Collect:
				{
					// Uses the spawn point of the nearest still-active item, relying on
					// ActiveItems and ItemSpawnLocations sharing indices.
					ActiveDestination = ActiveMissionData.ItemSpawnLocations[GetClosestCollectable()];
				}
				break;
			case MissionTypes.DriveToDestination:
				{
					ActiveDestination = ActiveMissionData.TargetLocation;
				}
				break;
			case MissionTypes.FollowFar:
			case MissionTypes.FollowDestroy:
			case MissionTypes.FollowNear:
			case MissionTypes.Escort:
				{
					ActiveDestination = ActiveMissionData.ActiveAIVehicle.transform.position;
				}
				break;
		}

		// The direction is flattened onto the x/z plane, so height differences do not turn the
		// arrow.
		Vector2 ActiveDirection = new Vector2(ActiveDestination.x, ActiveDestination.z) - new Vector2(ActivePosition.x, ActivePosition.z);
		// The Atan2 angle is measured from +x toward +z, then offset by the camera or vehicle yaw
		// minus 90. With a yaw of 0, a target straight along +z gives 90 - 90 = 0, and a target
		// along +x gives -90.
		TargetDirection = (Mathf.Atan2(ActiveDirection.y, ActiveDirection.x) * 180f / Mathf.PI) + ((ArrowRelativeCamera ? CameraManager.Instance.MainCamera.transform.localEulerAngles.y : ActiveVehicleTransform.localEulerAngles.y) - 90f);
		
		// Unlike the direction, the distance includes height.
		TargetDistance = Vector3.Distance(ActivePosition, ActiveDestination);
	}
	#endregion
	#region Mission Data Functions
	/// <summary>
	/// Changes only the mode; unlike SetActiveMission, it counts no attempt.
	/// </summary>
	public void SetActiveMode(int ModeId)
	{
		ActiveModeId = ModeId;
	}
	/// <summary>
	/// Sets both ids and counts an attempt, which is saved immediately.
	/// </summary>
	public void SetActiveMission(int ModeId, int MissionId)
	{
		ActiveModeId = ModeId;
		ActiveMissionId = MissionId;
		IncTotalAttempts();
	}
	public MissionData GetMissionData(int ModeId, int MissionId)
	{
		return Modes[ModeId].Missions[MissionId];
	}
	public MissionData GetMissionData()
	{
		return GetMissionData(ActiveModeId, ActiveMissionId);
	}
	/// <summary>
	/// Saved progress for a mission, indexed in parallel with Modes and its Missions.
	/// </summary>
	public MissionStore GetMissionStore(int ModeId, int MissionId)
	{
		return SaveDataManager.Instance.PlayerModes[ModeId].Missions[MissionId];
	}
	public MissionStore GetMissionStore()
	{
		return GetMissionStore(ActiveModeId, ActiveMissionId);
	}
	public bool GetIsMissionCompleted(int ModeId, int MissionId)
	{
		return GetMissionStore(ModeId, MissionId).IsCompleted;
	}
	public bool GetIsMissionCompleted()
	{
		return GetIsMissionCompleted(ActiveModeId, ActiveMissionId);
	}
	public int GetTotalPasses(int ModeId, int MissionId)
	{
		return GetMissionStore(ModeId, MissionId).TotalPasses;
	}
	public int GetTotalPasses()
	{
		return GetTotalPasses(ActiveModeId, ActiveMissionId);
	}
	public int GetTotalFails(int ModeId, int MissionId)
	{
		return GetMissionStore(ModeId, MissionId).TotalFails;
	}
	public int GetTotalFails()
	{
		return GetTotalFails(ActiveModeId, ActiveMissionId);
	}
	/// <summary>
	/// While HasCachedAnyMissionsBeenSet is false, the answer is recomputed on each call from the
	/// saved attempt totals of every mission.
	/// </summary>
	public bool HasAttemptedAnyMissions()
	{
		if (!HasCachedAnyMissionsBeenSet)
		{
			CachedHasAttemptedAnyMissions = GetMassTotalAttempts() > 0;
		}
		return CachedHasAttemptedAnyMissions;
	}
	/// <summary>
	/// Sums the saved attempts over every mission of every mode in Modes, so the save data needs a
	/// store for each one.
	/// </summary>
	public int GetMassTotalAttempts()
	{
		int TotalAttempts = 0;
		for (int i = 0; i < Modes.Count; i++)
		{
			for (int j = 0; j < Modes[i].Missions.Count; j++)
			{
				TotalAttempts += GetTotalAttempts(i, j);
			}
		}
		return TotalAttempts;
	}
	public int GetTotalAttempts(int ModeId, int MissionId)
	{
		return GetMissionStore(ModeId, MissionId).TotalAttempts;
	}
	public int GetTotalAttempts()
	{
		return GetTotalAttempts(ActiveModeId, ActiveMissionId);
	}
	public int GetStarRating(int ModeId, int MissionId)
	{
		return GetMissionStore(ModeId, MissionId).StarRating;
	}
	public int GetStarRating()
	{
		return GetStarRating(ActiveModeId, ActiveMissionId);
	}
	public int GetStarsRequired(int ModeId, int MissionId)
	{
		return GetMissionData(ModeId, MissionId).StarsRequired;
	}
	public int GetStarsRequired()
	{
		return GetStarsRequired(ActiveModeId, ActiveMissionId);
	}
	/// <summary>
	/// Each type has its own tint, all with alpha 0.51; white is returned for an unmatched type.
	/// </summary>
	public Color GetMissionColour(int ModeId, int MissionId)
	{
		Color EndColor = Color.white;
		switch(GetMissionData(ModeId, MissionId).MissionType)
		{
			case MissionTypes.DriveToDestination:
				EndColor = new Color(0.33f, 1.0f, 0.31f, 0.51f);
				break;
			case MissionTypes.Collect:
				EndColor = new Color(1.0f, 0.78f, 0.31f, 0.51f);
				break;
			case MissionTypes.FollowDestroy:
				EndColor = new Color(1.0f, 0.31f, 0.31f, 0.51f);
				break;
			case MissionTypes.FollowFar:
				EndColor = new Color(1.0f, 0.31f, 0.98f, 0.51f);
				break;
			case MissionTypes.FollowNear:
				EndColor = new Color(0.31f, 0.71f, 1.0f, 0.51f);
				break;
			case MissionTypes.Escort:
				EndColor = new Color(1.0f, 1.0f, 0.0f, 0.51f);
				break;
		}
		return EndColor;
	}
	public Color GetMissionColour()
	{
		return GetMissionColour(ActiveModeId, ActiveMissionId);
	}
	/// <summary>
	/// Sums the saved ratings of every mission in one mode. The overload with no arguments sums all
	/// modes rather than only the active one.
	/// </summary>
	public int GetObtainedStarCount(int ModeId)
	{
		int TotalObtainedStars = 0;
		for(int i = 0; i < Modes[ModeId].Missions.Count; i++)
		{
			TotalObtainedStars += GetMissionStore(ModeId, i).StarRating;
		}
		return TotalObtainedStars;
	}
	public int GetObtainedStarCount()
	{
		int TotalObtainedStars = 0;
		for(int i = 0; i < Modes.Count; i++)
		{
			TotalObtainedStars += GetObtainedStarCount(i);
		}
		return TotalObtainedStars;
	}
	/// <summary>
	/// Stores the rating only if it beats the saved one or ForceOverwrite is set; then it saves and
	/// refreshes mission select. For example, a saved 2 is not replaced by a new 1.
	/// </summary>
	public void SetStarRating(int ModeId, int MissionId, int NewRating, bool ForceOverwrite = false)
	{
		if(GetStarRating(ModeId, MissionId) < NewRating || ForceOverwrite)
		{
			GetMissionStore(ModeId, MissionId).StarRating = NewRating;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Modes);
			ScreenManager.Instance.UpdateMissionSelect(false);
		}
	}
	/// <summary>
	/// Each increment is saved immediately.
	/// </summary>
	public void IncTotalPasses(int ModeId, int MissionId)
	{
		GetMissionStore(ModeId, MissionId).TotalPasses++;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Modes);
	}
	public void IncTotalPasses()
	{
		IncTotalPasses(ActiveModeId, ActiveMissionId);
	}
	public void IncTotalFails(int ModeId, int MissionId)
	{
		GetMissionStore(ModeId, MissionId).TotalFails++;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Modes);
	}
	public void IncTotalFails()
	{
		IncTotalFails(ActiveModeId, ActiveMissionId);
	}
	/// <summary>
	/// Also marks the cached any-attempts answer as true, then saves.
	/// </summary>
	public void IncTotalAttempts(int ModeId, int MissionId)
	{
		GetMissionStore(ModeId, MissionId).TotalAttempts++;
		CachedHasAttemptedAnyMissions = true;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Modes);
	}
	public void IncTotalAttempts()
	{
		IncTotalAttempts(ActiveModeId, ActiveMissionId);
	}
	#endregion
}
