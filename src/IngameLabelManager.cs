/*
 * Keeps two in-game UI labels showing the active vehicle's speed and siren type. Each frame while
 * in game, Update refreshes whichever label has its manual-update flag off and a label assigned.
 * Other code can call UpdateLabel directly, optionally passing a fixed text to show instead.
 */
using UnityEngine;

public class IngameLabelManager : MonoBehaviour {
	public enum LabelType
	{
		Speed,
		Siren,
	}
	public static IngameLabelManager Instance;

	public UILabel SpeedLabel;
	public UILabel SirenLabel;
	public bool SpeedLabelManualUpdate;
	public bool SirenLabelManualUpdate = true;
	
	// Use this for initialization
	void Awake () {
		Instance = Instance == null ? this : Instance;
	}
	
	// Update is called once per frame
	void Update () {
		if(!ScreenManager.Instance.IsIngame())
		{
			return;
		}
		
		if(!SpeedLabelManualUpdate && SpeedLabel != null)
		{
			UpdateLabel(LabelType.Speed);
		}
		
		if(!SirenLabelManualUpdate && SirenLabel != null)
		{
			UpdateLabel(LabelType.Siren);
		}
	}
	
	public void UpdateLabel(LabelType Label, string ForceLabel = "")
	{
		VehicleData VD = VehicleManager.Instance.GetActiveVehicle();
		switch(Label)
		{
		case LabelType.Speed:
			if(VD.CarScript != null)
			{
				// Speed is scaled by 2.23694 and rounded, so a speed of 10 shows as 22 mph. The
				// car script is checked before the bike script; if neither is set, the label keeps
				// its old text.
				SpeedLabel.text = ForceLabel != string.Empty ? ForceLabel : "[b]Speed:[/b] " + Mathf.RoundToInt(VD.CarScript.CurrentSpeed * 2.23694f) + " mph";
			}
			else if(VD.BikeScript != null)
			{
				SpeedLabel.text = ForceLabel != string.Empty ? ForceLabel : "[b]Speed:[/b] " + Mathf.RoundToInt(VD.BikeScript.Speed * 2.23694f) + " mph";
			}
			break;
		case LabelType.Siren:
			SirenLabel.text = ForceLabel != string.Empty ? ForceLabel : VehicleManager.Instance.GetActiveVehicle().ActiveSirenType.ToString();
			break;
		default:
			break;
		}
	}
}
