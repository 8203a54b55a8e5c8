/*
 * Keeps the bike's fuel in miles. DrainFuel lowers it. On reaching zero while in a level, it
 * pauses the game and shows a popup once, whose Refuel button fills the tank and unpauses.
 * ResetFuel fills the tank without touching the pause, and SetMinFuel only raises a low tank.
 */
using UnityEngine;

public class FuelManager : MonoBehaviour
{
	#region Singleton Pattern
	public static FuelManager Instance;
	#endregion
	#region Fuel Data
	[Tooltip("Miles ridden on a full tank")]
	public float MaxFuel = 10f;

	[Tooltip("Miles the tank is topped up to after an interstitial")]
	public float MinFuel = 2f;

	public float Fuel { get; private set; }

	private bool IsAskingRefuel;
	#endregion
	#region Unity Functions
	private void Awake()
	{
		// Only the first instance is kept.
		Instance = (Instance == null) ? this : Instance;
	}
	#endregion
	#region Fuel Functions
	public void ResetFuel()
	{
		Fuel = MaxFuel;
		IsAskingRefuel = false;
	}

	public void SetMinFuel()
	{
		// This only raises the fuel: 0.5 becomes 2, while 5 stays 5.
		Fuel = Mathf.Max(Fuel, MinFuel);
	}

	public void DrainFuel(float Miles)
	{
		Fuel = Mathf.Max(Fuel - Miles, 0f);

		// IsAskingRefuel keeps the popup from opening again until Refuel or ResetFuel clears it.
		if (Fuel <= 0f && !IsAskingRefuel && ScreenManager.Instance.IsIngame())
		{
			IsAskingRefuel = true;
			GameManager.Instance.SetPausedState(true);
			MessagePopupManager.Instance.ShowMessage("Out of fuel!", "Your bike has run out of fuel!\n\nBuy [FFFF00]any bike[-] to get [FFFF00]unlimited fuel[-] forever!", Refuel, "Refuel");
		}
	}

	public void Refuel()
	{
		Fuel = MaxFuel;
		IsAskingRefuel = false;
		GameManager.Instance.AnalyticsTotalRefuels++;
		GameManager.Instance.SetPausedState(false);
	}
	#endregion
}
