using UnityEngine;
using System.Collections.Generic;

// Script to take the various effects and have them display the correct data during bike select
public class BikeSelectUpdater : MonoBehaviour
{
	public UILabel MilesDrivenLabel;
	public List<BikeSelection> BikeOptions = new List<BikeSelection>();
	
	void OnEnable()
	{
		// Refreshes every time the screen is shown, then clears the in-game flash state.
		UpdateScreen();
		GameManager.Instance.SetIngameBikeSelectFlashState( false );
	}
	
	public void UpdateScreen()
	{
		MilesDrivenLabel.text = "[FFEE00][b]" + VehicleManager.Instance.TotalDriveDistance.ToString( "F2" ) +
			"[/b][-] total miles driven\n[sup][FFBB00]" + VehicleManager.Instance.TotalDriveDistanceSession.ToString( "F2" ) + "[-] this session[/sup]";

		// The list index is used as the vehicle ID, so BikeOptions must follow the vehicle order
		// in VehicleManager.
		for ( int i = 0; i < BikeOptions.Count; ++i )
		{
			if ( VehicleManager.Instance.CanUseVehicle( i ) )
			{
				BikeOptions[i].BottomLabel.text = "Unlocked! Tap to use this bike!";
				BikeOptions[i].DarkOverlay.SetActive( false );
				BikeOptions[i].LockOverlay.SetActive( false );
			}
			else
			{
				// Remaining miles are shown to two decimals, so 3.456 reads "3.46".
				float MilesNeeded = VehicleManager.Instance.MilesNeededVehicle( i );
				BikeOptions[i].BottomLabel.text = "Drive " + MilesNeeded.ToString( "F2" ) + " more miles to unlock!";
				BikeOptions[i].DarkOverlay.SetActive( true );
				BikeOptions[i].LockOverlay.SetActive( true );
			}
		}
	}
}

// Small class as used by the bike selection updater script to hold a collection of screen references
[System.Serializable]
public class BikeSelection
{
	public UILabel BottomLabel;
	public GameObject DarkOverlay;
	public GameObject LockOverlay;
}
