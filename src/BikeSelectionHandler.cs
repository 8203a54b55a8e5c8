/*
 * Runs the bike carousel. ChangeSelection clamps the selected index, sets each vehicle's target
 * scale and rotation, moves the wanted camera x to that bike's slot, and fills the name,
 * description, price and bonus labels. Update eases the camera and scales toward those targets and
 * spins the selected bike. Between OnDragStart and OnDragEnd, DragSelection pans the camera by
 * screen-relative amounts and changes the selection once. After that it ignores further movement
 * until the drag ends. LockOverlays must be at least as long as Vehicles, since both are indexed
 * by the same loop.
 */
using UnityEngine;
using System.Collections.Generic;

// Script to run the various effects shown during bike selection
public class BikeSelectionHandler : MonoBehaviour
{
	public static BikeSelectionHandler Instance;

	public Transform CameraTransform;
	/// <summary>
	/// Target the camera moves toward in Update. It is written by ChangeSelection and
	/// DragSelection.
	/// </summary>
	private Vector3 WantedCamPos;

	public UILabel BikeName;
	public UILabel BikeDescription;
	public UILabel BikePriceLabelTouch;
	public UILabel BikeBonusLabelTouch;
	public UILabel BikePriceLabelController;
	public UILabel BikeBonusLabelController;

	private Vector3 CamOnDragStart;
	/// <summary>
	/// Drag offset in world units from CamOnDragStart. A drag across a third of the screen width
	/// adds 1.
	/// </summary>
	private float CamDragAdjustment = 0.0f;
	/// <summary>
	/// Set once a drag has already changed the selection, so the rest of that drag is ignored and
	/// OnDragEnd does not snap a second time.
	/// </summary>
	private bool WaitingForDragStop = false;

	public List<Transform> Vehicles = new List<Transform>();
	public List<Transform> LockOverlays = new List<Transform>();

	/// <summary>
	/// Parallel to Vehicles and seeded in Awake, so ChangeSelection can assign entries by index.
	/// </summary>
	private List<Vector3> WantedScales = new List<Vector3>();
	public int ActiveSelectedID { get; private set; }

	void Awake()
	{
		// Keeps the first instance; later copies don't replace it.
		Instance = ( Instance == null ) ? this : Instance;
		// ChangeSelection keeps this y and z and overwrites only x.
		WantedCamPos = CameraTransform.position;
		
		for ( int i = 0; i < Vehicles.Count; ++i )
		{
			WantedScales.Add( Vehicles[i].localScale );
		}
	}
	
	void OnEnable()
	{
		ActiveSelectedID = VehicleManager.Instance.ActiveVehicleId;
		// A change of 0 re-centres on the active vehicle without a sound or a browse count.
		ChangeSelection( 0 );
		
		for ( int i = 0; i < Vehicles.Count; ++i )
		{
			LockOverlays[i].gameObject.SetActive( !VehicleManager.Instance.CanUseVehicle( i ) );
		}
	}

	void Update()
	{
		int NavigationAmount = Mathf.RoundToInt( InputManager.Instance.GetMenuNavigation() );
		if ( NavigationAmount >= 1 || NavigationAmount <= -1 )
		{
			ChangeSelection( NavigationAmount );
		}

		// Uses unscaled time, so the spin and easing still run when Time.timeScale is zero.
		Vehicles[ActiveSelectedID].Rotate( Vector3.up, 30.0f * Time.unscaledDeltaTime, Space.World );
		CameraTransform.position = Vector3.MoveTowards( CameraTransform.position, WantedCamPos, 3.0f * Time.unscaledDeltaTime );
		
		for ( int i = 0; i < Vehicles.Count; ++i )
		{
			Vehicles[i].localScale = Vector3.MoveTowards( Vehicles[i].localScale, WantedScales[i], 1.0f * Time.unscaledDeltaTime );
			// The overlay follows the vehicle's current eased scale, not its target.
			LockOverlays[i].localScale = Vehicles[i].localScale * 0.3f;
		}
	}
	
	public void OnDragStart()
	{
		CamOnDragStart = CameraTransform.position;
		CamDragAdjustment = 0.0f;
	}

	public void OnDragEnd()
	{
		if ( !WaitingForDragStop )
		{
			int ChangeAmount = 0;
			
			// Snaps in the drag's direction, one step or two past 1.5. For example, an adjustment
			// of 0.3 gives +1. ChangeSelection clamps the result at the ends.
			if ( CamDragAdjustment > 1.5f )
			{
				ChangeAmount = 2;
			}
			else if ( CamDragAdjustment > 0.0f )
			{
				ChangeAmount = 1;
			}
			else if ( CamDragAdjustment > -1.5f )
			{
				ChangeAmount = -1;
			}
			else
			{
				ChangeAmount = -2;
			}
			
			ChangeSelection( ChangeAmount );
		}
		
		// Resetting here makes the next drag start clean even when this one was ignored.
		CamDragAdjustment = 0.0f;
		WaitingForDragStop = false;
	}
	
	public void DragSelection( Vector2 Delta )
	{
		if ( WaitingForDragStop )
			return;
			
		// Dragging left (negative Delta.x) raises the offset and moves the camera right. On a 900
		// px screen, Delta.x -60 adds 0.2.
		CamDragAdjustment -= Delta.x / ( Screen.width / 3.0f );
		
		// At the first bike the offset can't go below -0.25, and at the last it can't go above
		// 0.25. So the camera overshoots at most a quarter unit and never crosses the ±0.5 change
		// threshold there.
		if ( ActiveSelectedID <= 0 )
		{
			CamDragAdjustment = Mathf.Clamp( CamDragAdjustment, -0.25f, float.MaxValue );
		}
		else if ( ActiveSelectedID >= Vehicles.Count - 1 )
		{
			CamDragAdjustment = Mathf.Clamp( CamDragAdjustment, float.MinValue, 0.25f );
		}
		
		WantedCamPos = CamOnDragStart + Vector3.right * CamDragAdjustment;
		
		int ChangeAmount = 0;
		
		if ( CamDragAdjustment > 0.5f )
		{
			ChangeAmount = 1;
		}
		else if ( CamDragAdjustment > -0.5f )
		{
			ChangeAmount = 0;
		}
		else
		{
			ChangeAmount = -1;
		}
		
		if ( ChangeAmount != 0 )
		{
			// Re-bases the drag before ChangeSelection replaces WantedCamPos with the new slot's
			// position.
			CamOnDragStart = WantedCamPos;
			CamDragAdjustment = 0.0f;
			ChangeSelection( ChangeAmount );
			WaitingForDragStop = true;
		}
	}

	public void ChangeSelection( int ChangeAmount = 0 )
	{
		// Read before the index changes, so the newly selected bike inherits the outgoing bike's
		// spin angle.
		Vector3 SavedAngle = Vehicles[ActiveSelectedID].localEulerAngles;
		// Clamps to 0..Count-1. With 5 vehicles, ID 4 plus 2 gives 6, which clamps to 4. The sound
		// and browse count below follow ChangeAmount, not whether the index moved.
		ActiveSelectedID = ActiveSelectedID + ChangeAmount >= Vehicles.Count ? Vehicles.Count - 1 : ActiveSelectedID + ChangeAmount < 0 ? 0 : ActiveSelectedID + ChangeAmount;
		
		if ( ChangeAmount > 0 )
		{
			SoundManager.Instance.PlaySound( SoundManager.SoundList.RightMove, 1.0f, 1.0f, false );
		}
		else if ( ChangeAmount < 0 )
		{
			SoundManager.Instance.PlaySound( SoundManager.SoundList.LeftMove, 1.0f, 1.0f, false );
		}
		
		if ( ChangeAmount != 0 )
		{
			GameManager.Instance.TotalBrowsedBikes++;
		}

		for ( int i = 0; i < Vehicles.Count; ++i )
		{
			// The selected bike targets scale 0.3, its neighbours 0.2 and all others 0.15. Update
			// eases toward these at 1 unit per second.
			if ( i == ActiveSelectedID - 1 || i == ActiveSelectedID + 1 )
			{
				WantedScales[i] = new Vector3( 0.2f, 0.2f, 0.2f );
			}
			else if ( i == ActiveSelectedID )
			{
				WantedScales[i] = new Vector3( 0.3f, 0.3f, 0.3f );
			}
			else
			{
				WantedScales[i] = new Vector3( 0.15f, 0.15f, 0.15f );
			}
			
			if ( i == ActiveSelectedID )
			{
				Vehicles[i].localEulerAngles = SavedAngle;
			}
			else
			{
				Vehicles[i].localEulerAngles = new Vector3( 0, -130, 0 );
			}			
		}

		Vector3 CamPos = CameraTransform.position;
		// Slots are 0.666 units apart, so ID 3 puts the camera at x 1.998.
		CamPos.x = 0.666f * ActiveSelectedID;
		WantedCamPos = CamPos;
		
		VehicleData Vehicle = VehicleManager.Instance.Vehicles[ActiveSelectedID];

		BikeName.text = Vehicle.BikeName + " [55FF00][" + Vehicle.SkinName + "][-]";
		BikeDescription.text = ( Vehicle.IsUnlocked ? Vehicle.FunFact + "\n" : "(" + VehicleManager.Instance.GetLockedReason( ActiveSelectedID )
			+ ")\n" ) + "Top speed [FFFF00]" + Vehicle.TopSpeed + "[-] | [FFFF00]" + Vehicle.AccelerationRating + "[-] acceleration";

		// The store is queried only when a product id exists. With no item, Price stays empty.
		IABInventory BikeIAPItem = Vehicle.InAppPurchaseProductId != string.Empty ? IAB_Manager.Instance.GetItem( Vehicle.InAppPurchaseProductId ) : null;
		string Price = ( BikeIAPItem != null ) ? BikeIAPItem.FormattedPrices : string.Empty;
		
		bool HasPurchasedAnything = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;
		
		// The timestamp counts seconds from GameManager.EpochStart. A negative value means no
		// unlock date is shown.
		System.DateTime UnlockDate = GameManager.Instance.EpochStart.AddSeconds(SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].UnlockTimestamp).ToLocalTime();
		string UnlockDateString = SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].UnlockTimestamp < 0 ? string.Empty : UnlockDate.ToString( "MMM dd yyyy" );
		
		BikePriceLabelTouch.text = Vehicle.IsUnlocked ? "Play!" : Price != string.Empty ? Price : "Locked!";
		// Unlocked bikes show miles and an optional unlock date. A priced bike shows purchase
		// perks until the player has bought anything, then a buy prompt plus the locked reason.
		// Without a price, a product id asks the player to go online, and otherwise only the
		// locked reason is shown.
		BikeBonusLabelTouch.text = Vehicle.IsUnlocked ? "+ Distance driven with bike: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].MilesDriven.ToString( "F2" ) + " miles[-]\n" + ( UnlockDateString != string.Empty ? "+ Unlocked [FFFF00]" + UnlockDateString + "[-]" : string.Empty ) :
			( Price != string.Empty ? (!HasPurchasedAnything ? "+ [FFFF00]Remove Adverts[-] (Third-Party)\n+ [FFFF00]Unlimited Fuel[-] (All Bikes)" : "+ Tap to [FFFF00]buy this bike now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason( ActiveSelectedID )) : 
			( Vehicle.InAppPurchaseProductId != string.Empty ? "+ Go online to [FFFF00]buy this bike now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason( ActiveSelectedID ) : "+ " + VehicleManager.Instance.GetLockedReason( ActiveSelectedID ) + "\n+ Or keeping swiping to check out the other bikes!" ) );
			
		// Same choices as the touch labels, with controller wording.
		BikePriceLabelController.text = Vehicle.IsUnlocked ? "Unlocked!" : Price != string.Empty ? Price : "Locked!";		
		BikeBonusLabelController.text = Vehicle.IsUnlocked ? "+ Distance driven with bike: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].MilesDriven.ToString( "F2" ) + " miles[-]\n" + ( UnlockDateString != string.Empty ? "+ Unlocked [FFFF00]" + UnlockDateString + "[-]" : string.Empty ) :
			( Price != string.Empty ? (!HasPurchasedAnything ? "+ [FFFF00]Remove Adverts[-] (Third-Party)\n+ [FFFF00]Unlimited Fuel[-] (All Bikes)" : "+ Select to [FFFF00]buy this bike now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason( ActiveSelectedID )) : 
			( Vehicle.InAppPurchaseProductId != string.Empty ? "+ Go online to [FFFF00]buy this bike now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason( ActiveSelectedID ) : "+ " + VehicleManager.Instance.GetLockedReason( ActiveSelectedID ) + "\n+ Or check out the other bikes!" ) );
	}
}
