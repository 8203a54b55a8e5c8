/*
 * Drives the main camera in three modes: a slow backward drift in the menu, no movement from this
 * code in cutscenes, and in game a follow of the target at one of several angles. SetCameraMode
 * resets near clip and FOV and pauses or resumes menu music. SetCameraAngle clamps the angle,
 * saves it to PlayerPrefs and picks the clip plane, FOV and culling mask. LateUpdate then places
 * the camera each frame, toggles the underwater overlay and keeps the skybox on the camera. The
 * follow keeps LastPosition, LastVelocity and LastTargetAngle between frames, and SeamlessTeleport
 * and the velocity override adjust them.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance;
	public WaterDetectionHandler MainCameraWaterDetectionHandler{ get; set; }
	
	private Vector3 LastPosition = Vector3.zero;
	private Vector3 LastVelocity = Vector3.zero;
	public Camera MainCamera;
	public Camera UICamera;
	public Transform SkyboxTransform;
	public GameObject UnderwaterUIOverlay;
	private float LastTargetAngle = 0;
	public CameraMode CurrentCameraMode{ get; set; }
	
	public enum CameraMode
	{
		Menu,
		Cutscene,
		Ingame
	};
	
	public int CameraAngle = 0;
	private bool UnderwaterEffectActive;
	private float ActiveFOVFull = 60;
	private bool IsHalfFOVMode = false;
	private Transform ActiveFollowTarget;
	public LayerMask FirstPersonLayerMask;
	public LayerMask ThirdPersonLayerMask;
	
	private void Awake()
	{
		// Keeps the first instance assigned; later instances don't replace it but still run their
		// own setup below.
		Instance = Instance == null ? this : Instance;
		
		// LateUpdate reads this handler every frame, so MainCamera must carry a
		// WaterDetectionHandler.
		MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();
		
		// Entering menu mode here forces FOV 60 and near clip 0.1 before Start restores the saved
		// angle.
		SetCameraMode(CameraMode.Menu);
	}
	
	// Use this for initialization
	private void Start ()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1, 1, true);
		}
		
		if (PlayerPrefs.HasKey("CameraAngle"))
		{
			// Passing false restores the saved angle without an on-screen message; a stored value
			// outside 0 to 4 falls back to 0 in SetCameraAngle.
			SetCameraAngle(PlayerPrefs.GetInt("CameraAngle"), false);
		}
		else
		{
			SetCameraAngle(0, false);
		}
	}
	
	public void SetCameraFOV(float Amount)
	{
		// ActiveFOVFull holds the full-strength FOV; UpdateFOV derives the real field of view from
		// it and keeps the current half mode.
		ActiveFOVFull = Amount;
		
		MainCamera.fieldOfView = Amount;
		
		UpdateFOV(IsHalfFOVMode);
	}
	
	public void UpdateFOV(bool UseHalfed)
	{
		// Only the part above or below 60 is halved. With a full FOV of 90 the result is 90, or 60
		// + 15 = 75 in half mode; with 40 it is 50 in half mode.
		float FOVDifference = ActiveFOVFull - 60;
		
		IsHalfFOVMode = UseHalfed;
		MainCamera.fieldOfView = 60 + (UseHalfed ? (FOVDifference * 0.5f) : FOVDifference);
	}
	
	public void SetCameraMode(CameraMode RequestedMode)
	{
		CurrentCameraMode = RequestedMode;
		
		MainCamera.nearClipPlane = 0.10f;
		// Half mode is cleared before SetCameraFOV(60), so the FOV ends at exactly 60.
		UpdateFOV(false);
		SetCameraFOV(60);
		
		switch (RequestedMode)
		{
			case CameraMode.Menu:
			{
				if (SoundManager.Instance != null)
				{
					SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
				}
			}break;
			case CameraMode.Ingame:
			{
				if (SoundManager.Instance != null)
				{
					SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
				}
				// Reapplies the stored angle so first person gets back its near clip, half FOV and
				// culling mask after the reset above.
				SetCameraAngle(CameraAngle, false);
			}break;
		}
	}
	
	private void LateUpdate ()
	{
		switch (CurrentCameraMode)
		{
			case (CameraMode.Ingame):
			{
				// Angles 0, 2 and 3 snap to the computed pose (lerp factor 1), 4 eases toward it
				// by deltaTime, and 1 is first person. SetCameraAngle always moves 2 on to 3.
				switch (CameraAngle)
				{
					case 0:
					case 2:
					case 3:
					{
						UpdateIngameCam (MainCamera.transform, ActiveFollowTarget, Vector3.zero);
					}break;
					case 4:
					{
						UpdateIngameCam (MainCamera.transform, ActiveFollowTarget, Vector3.zero, Time.deltaTime);
					}break;
					case 1:
					{
						// First person sits on the bike's camera point and smooths only rotation;
						// after a crash it snaps to the player's point instead.
						VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();
						
						if (!ActiveVehicle.BikeScript.Crashed)
						{
							MainCamera.transform.position = ActiveVehicle.Camera1stPersonTransform_Bike.position;
							MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, ActiveVehicle.Camera1stPersonTransform_Bike.rotation, 5 * Time.deltaTime);
						}
						else
						{
							MainCamera.transform.position = ActiveVehicle.Camera1stPersonTransform_Player.position;
							MainCamera.transform.rotation = ActiveVehicle.Camera1stPersonTransform_Player.rotation;
						}
					}break;
				}
			}break;
			case (CameraMode.Menu):
			{
				// Lerping by dt toward a point 15*dt behind moves the camera 15*dt² per frame, a
				// slow drift along -Z that ignores timeScale.
				MainCamera.transform.position = Vector3.Lerp(MainCamera.transform.position, MainCamera.transform.position + Vector3.back * Time.unscaledDeltaTime * 15.0f, Time.unscaledDeltaTime);
			}break;
		}
		
		// Underwater effects
		if (MainCameraWaterDetectionHandler.IsInWater)
		{
			SetUnderwaterEffects(true);
		}
		else
		{
			SetUnderwaterEffects(false);
		}
		
		// The skybox follows the camera so it stays centred on the viewer.
		SkyboxTransform.position = MainCamera.transform.position;
	}
	
	public void SetCameraFarViewDistance(float WantedDistance)
	{
		MainCamera.farClipPlane = WantedDistance;
	}
	
	public void SetSkyboxScale(Vector3 WantedScale)
	{
		SkyboxTransform.localScale = WantedScale;
	}
	
	public void SetUnderwaterEffects(bool Active)
	{
		// The overlay only changes on a state change, so LateUpdate can call this every frame.
		if (UnderwaterEffectActive != Active)
		{
			UnderwaterUIOverlay.SetActive(Active);
			UnderwaterEffectActive = Active;
		}
	}
	
	private bool HasBeenTeleported = false;
	public void SeamlessTeleport(Vector3 Movement)
	{
		// LastPosition moves with the camera so the next velocity estimate doesn't count the jump
		// as motion.
		LastPosition += Movement;
		
		MainCamera.transform.position += Movement;
		
		// UpdateIngameCam skips frames while the target is 50 or more units from LastPosition; the
		// first closer frame clears this flag.
		HasBeenTeleported = true;
	}
	
	public void SetInitialCamera(Transform BikeTransform)
	{
		// Seeds the heading with the bike's forward direction; this holds until
		// DisableOverrideVelocity is called.
		EnableOverrideVelocity(BikeTransform.forward);
	}
	
	/// <summary>
	/// When set, this vector over frame time replaces the measured velocity, and heading smoothing
	/// runs at 25 instead of 5.
	/// </summary>
	private Vector3 VelocityOverride;
	private bool UseVelocityOverride = false;
	public void EnableOverrideVelocity(Vector3 WantedVelocity)
	{
		UseVelocityOverride = true;
		VelocityOverride = WantedVelocity;
	}
	
	public void DisableOverrideVelocity()
	{
		UseVelocityOverride = false;
	}
	
	/// <summary>
	/// Raises the wanted height by 3 units per 1.0; nothing here changes it from 0.
	/// </summary>
	private float LookChangePercent = 0.0f;
	/// <summary>
	/// Builds a chase pose behind the target's horizontal heading and lerps self toward it by
	/// LerpValue, where 1 snaps. It needs a non-null target.
	/// </summary>
	public void UpdateIngameCam(Transform self, Transform target, Vector3 targetOffset, float LerpValue = 1.0f)
	{
		Vector3 velocity = Vector3.zero;
		
		if (!UseVelocityOverride)
		{
			// Velocity comes from the offset target position against last frame's, over unscaled
			// time so slow motion doesn't shrink it.
			velocity = ((target.position + targetOffset) - LastPosition)/Time.unscaledDeltaTime;
		}
		else
		{
			velocity = VelocityOverride/Time.unscaledDeltaTime;
		}
		
		if (HasBeenTeleported)
		{
			if (Vector3.Distance(target.position, LastPosition) >= 50)
			{
				// Returns before LastPosition is updated, so the camera holds still until the
				// target comes within range.
				return;
			}
			else
			{
				HasBeenTeleported = false;
			}
		}
		
		LastPosition = (target.position + targetOffset);
		// Only horizontal movement steers the heading.
		velocity.y = 0;
		
		// Below 1 unit per second the old heading is kept, so a stopped target doesn't spin the
		// camera.
		if (velocity.magnitude > 1)
		{
			// Angle from velocity
			LastVelocity = Vector3.Lerp(LastVelocity, velocity, (UseVelocityOverride ? 25 : 5) * Time.unscaledDeltaTime);
			// Atan2(x, z) gives yaw in degrees, with +Z as 0 and +X as 90.
			LastTargetAngle = Mathf.Atan2(LastVelocity.x, LastVelocity.z) * Mathf.Rad2Deg;
		}
		
		float wantedHeight = target.position.y + targetOffset.y;
		
		switch (CameraAngle)
		{
			case 0:
			{
				wantedHeight += 2;
			}break;
			case 2:
			{
				wantedHeight += 2;
			}break;
			case 3:
			{
				wantedHeight += 8;
			}break;
			case 4:
			{
				wantedHeight += 10;
			}break;
		}
		
		float wantedRotationAngle = self.eulerAngles.y;
		
		// Each frame the yaw eases 3*dt of the way to the heading and wraps correctly across 360.
		wantedRotationAngle = Mathf.LerpAngle(wantedRotationAngle, (LastTargetAngle), 3 * Time.unscaledDeltaTime);
		
		// Construct the new vector
		Quaternion currentRotation = Quaternion.Euler(0, wantedRotationAngle, 0);
		
		Vector3 wantedPosition = target.position;
		
		switch (CameraAngle)
		{
			case 0:
			{
				// For angle 0 with heading 90, the camera sits 4.5 units along -X from the target
				// and 2 units above it.
				wantedPosition -= currentRotation * Vector3.forward * 4.5f;
			}break;
			case 2:
			{
				// Angle 2 offsets from the vehicle's camera transform rather than the smoothed
				// heading, 1.5 units left and 1.5 behind.
				Transform VehicleCameraTransform = VehicleManager.Instance.GetActiveVehicle().Camera3rdPersonTransform.transform;
				
				wantedPosition += (-VehicleCameraTransform.right * 1.5f) + (-VehicleCameraTransform.forward * 1.5f);
			}break;
			case 3:
			case 4:
			{
				wantedPosition -= currentRotation * (Vector3.forward * 15);
			}break;
		}
		
		wantedPosition.y = wantedHeight;
		wantedPosition.y += LookChangePercent * 3.0f;
		
		self.position = Vector3.Lerp(self.position, wantedPosition, LerpValue);
		
		// Aims 1.5 units above the offset target (0.75 for angle 2), measured from the new
		// position.
		Quaternion wantedLook = Quaternion.LookRotation((target.position + targetOffset + Vector3.up * (CameraAngle == 2 ? 0.75f : 1.50f)) - self.position);
		
		self.rotation = Quaternion.Lerp(self.rotation, wantedLook, LerpValue);
	}
	
	public void SetFollowTarget(Transform Target)
	{
		ActiveFollowTarget = Target;
	}
	
	public void SetCameraCullingMask(LayerMask WantedMask)
	{
		MainCamera.cullingMask = WantedMask;
	}
	
	private bool HasCameraAngleBeenChangedThisSession = false;
	private float TimeSinceLastCameraAnalyticsLog = 0;
	public void SetCameraAngle(int AngleID, bool IsUserSet = false)
	{
		// Values outside 0 to 4 wrap to 0, which is how NextCameraAngle cycles from 4 back to 0.
		if (AngleID < 0 || AngleID >= 5)
		{
			AngleID = 0;
		}
		
		CameraAngle = AngleID;
		
		switch (CameraAngle)
		{
			case 0:
			{
				MainCamera.nearClipPlane = 0.10f;
				UpdateFOV(false);
				SetCameraCullingMask(ThirdPersonLayerMask);
				
				if (IsUserSet)
				{
					IngameMessageManager.Instance.ShowMessage("3rd Person Camera", 1, 0.2f, true);
				}
			}break;
			case 1:
			{
				MainCamera.nearClipPlane = 0.01f;
				UpdateFOV(true);
				SetCameraCullingMask(FirstPersonLayerMask);
				
				if (IsUserSet)
				{
					IngameMessageManager.Instance.ShowMessage("1st Person Camera", 1, 0.2f, true);
				}
			}break;
			case 2:
			{
				// Angle 2 is skipped by recursing with 3; the inner call applies settings, shows
				// the message and saves the preference.
				SetCameraAngle(AngleID + 1, IsUserSet);
			}break;
			case 3:
			{
				MainCamera.nearClipPlane = 0.10f;
				UpdateFOV(false);
				SetCameraCullingMask(ThirdPersonLayerMask);
				
				if (IsUserSet)
				{
					IngameMessageManager.Instance.ShowMessage("Far Camera", 1, 0.2f, true);
				}
			}break;
			case 4:
			{
				MainCamera.nearClipPlane = 0.10f;
				UpdateFOV(false);
				SetCameraCullingMask(ThirdPersonLayerMask);
				
				if (IsUserSet)
				{
					IngameMessageManager.Instance.ShowMessage("Cinematic Chase Camera", 1, 0.2f, true);
				}
			}break;
		}
		
		// Saved on every call, including Start and mode changes, so the choice lasts across
		// sessions.
		PlayerPrefs.SetInt("CameraAngle", CameraAngle);
	}
	
	void Update()
	{
		if (!ScreenManager.Instance.IsIngame())
		{
			return;
		}
		
		TimeSinceLastCameraAnalyticsLog += Time.deltaTime;
		
		// Each 60 seconds in game, one event is logged for the current angle, split by whether the
		// player changed angle this session.
		if (TimeSinceLastCameraAnalyticsLog >= 60)
		{
			TimeSinceLastCameraAnalyticsLog = 0;
			
			if (HasCameraAngleBeenChangedThisSession)
			{
				GoogleAnalytics.Instance.LogEvent ("Camera Stats", "Time in mode (Changed this session)", "Camera angle " + CameraAngle.ToString(), 1);
			}
			else
			{
				GoogleAnalytics.Instance.LogEvent ("Camera Stats", "Time in mode (Unchanged this session)", "Camera angle " + CameraAngle.ToString(), 1);
			}
		}
	}
	
	public void NextCameraAngle()
	{
		HasCameraAngleBeenChangedThisSession = true;
		// Resetting the timer makes the next log cover a full minute after the change.
		TimeSinceLastCameraAnalyticsLog = 0;
		
		// May exceed 4, and SetCameraAngle wraps it and skips 2, so from 0 the cycle is 1, 3, 4,
		// 0.
		CameraAngle++;
		SetCameraAngle (CameraAngle, true);
	}
}
