/*
 * Runs a menu or in-game button's action when it is clicked or chosen with a controller. DoEvent
 * plays the select sound, then switches on Action. Most actions change the screen, the pause state
 * or the level through the managers. ConfirmBike chooses between switching bikes, buying one and
 * explaining why it is locked. SelectControls saves the chosen control method, applies it and
 * returns to the game unpaused.
 */
using UnityEngine;

public class ButtonHandler : MonoBehaviour
{
	#region Button Data
	/// <summary>
	/// Unity stores the chosen action as its integer, so adding a member anywhere but the end
	/// changes what existing buttons do.
	/// </summary>
	public enum ButtonActions
	{
		Play,
		OpenBikeSelect,
		SoundToggle,
		MoreGames,
		Rate,
		FreeRide,
		ModeMissions,
		BackToMenu,
		NextPage,
		PrevPage,
		BackToModes,
		ConfirmBike,
		CloseBikeSelect,
		ControlJoystick,
		ControlTilt,
		Pause,
		CameraAngle,
		Siren,
		ChangeControls,
		Resume,
		QuitLevel,
		NextLevel,
		RetryLevel,
		BackToMissionSelect,
		PopupYes,
		PopupNo,
		CloseBackscreen
	}

	public ButtonActions Action;

	[Tooltip("The map number for FreeRide, the mode number for ModeMissions")]
	public int ActionValue;

	public LevelSelectPageHandler PageHandler;
	public BikeSelectionHandler BikeSelection;
	#endregion
	#region Click Events
	/// <summary>
	/// The controller and touch paths run the same action.
	/// </summary>
	public void OnControllerSelect()
	{
		DoEvent();
	}

	void OnClick()
	{
		DoEvent();
	}

	void DoEvent()
	{
		// The select sound plays before the action, even when the action then fails or shows an
		// error.
		SoundManager.Instance.PlaySound(SoundManager.SoundList.Select, 1.0f, 0.75f);

		switch (Action)
		{
			case ButtonActions.Play:
			case ButtonActions.BackToModes:
				GameManager.Instance.GoLevelSelect();
				break;
			case ButtonActions.OpenBikeSelect:
				OpenBikeSelect();
				break;
			case ButtonActions.SoundToggle:
				// The toggle reads the saved SoundEnabled setting to decide which way to switch.
				if (SaveDataManager.Instance.PlayerSettings.SoundEnabled)
					SoundManager.Instance.MuteSound();
				else
					SoundManager.Instance.UnmuteSound();
				break;
			case ButtonActions.MoreGames:
				GameManager.Instance.OpenMoreGamesLink();
				break;
			case ButtonActions.Rate:
				GameManager.Instance.OpenRateLink();
				break;
			case ButtonActions.FreeRide:
				GameManager.Instance.StartLevel(ActionValue);
				break;
			case ButtonActions.ModeMissions:
				// The mode is set before the mission select screen opens, so only that mode's
				// pages and dots are shown.
				ScreenManager.Instance.SetMissionMode(ActionValue);
				GameManager.Instance.GoMissionSelect();
				break;
			case ButtonActions.BackToMenu:
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
				break;
			case ButtonActions.NextPage:
				PageHandler.NextPage();
				break;
			case ButtonActions.PrevPage:
				PageHandler.PrevPage();
				break;
			case ButtonActions.ConfirmBike:
				ConfirmBike();
				break;
			case ButtonActions.CloseBikeSelect:
				GameManager.Instance.CloseBikeSelectAction();
				break;
			case ButtonActions.ControlJoystick:
				SelectControls(GameManager.ControlMethods.Joystick);
				break;
			case ButtonActions.ControlTilt:
				SelectControls(GameManager.ControlMethods.Tilt);
				break;
			case ButtonActions.Pause:
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				// Pause and ChangeControls both pause the game. ControlSelect counts as in a
				// level, while the Pause screen leaves the level state as it was.
				GameManager.Instance.SetPausedState(true);
				break;
			case ButtonActions.CameraAngle:
				CameraManager.Instance.NextCameraAngle();
				break;
			case ButtonActions.Siren:
				VehicleManager.Instance.NextSiren();
				break;
			case ButtonActions.ChangeControls:
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelect);
				GameManager.Instance.SetPausedState(true);
				break;
			case ButtonActions.Resume:
				// Showing Ingame sets the in-level state again before the game is unpaused.
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				GameManager.Instance.SetPausedState(false);
				break;
			case ButtonActions.QuitLevel:
				// CleanupLevel clears IsActiveFreeplay, so it is read first.
				bool WasFreeplay = MissionManager.Instance.IsActiveFreeplay;
				GameManager.Instance.CleanupLevel();
				if (WasFreeplay)
					GameManager.Instance.GoLevelSelect();
				else
					GameManager.Instance.GoMissionSelect();
				break;
			case ButtonActions.NextLevel:
				MissionManager.Instance.NextLevel();
				break;
			case ButtonActions.RetryLevel:
				MissionManager.Instance.RetryLevel();
				break;
			case ButtonActions.BackToMissionSelect:
				GameManager.Instance.GoMissionSelect();
				break;
			case ButtonActions.PopupYes:
				MessagePopupManager.Instance.OnYesClick();
				break;
			case ButtonActions.PopupNo:
				MessagePopupManager.Instance.OnNoClick();
				break;
			case ButtonActions.CloseBackscreen:
				GameManager.Instance.ToggleBackscreen();
				break;
		}
	}
	#endregion
	#region Actions
	void OpenBikeSelect()
	{
		// The analytics counters are saved at once, on every open.
		SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect = true;
		SaveDataManager.Instance.PlayerAnalytics.TotalBikeSelectViews++;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

		// The game is paused only when opened from inside a level; from the menus nothing is
		// paused.
		if (ScreenManager.Instance.IsIngame())
			GameManager.Instance.SetPausedState(true);

		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
		SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MenuMusic);
		SoundManager.Instance.FadeInAudio(SoundManager.SoundList.ShopMusic, 1f, 1f, true);
	}

	void ConfirmBike()
	{
		int BikeId = BikeSelection.ActiveSelectedID;
		// The product id is read by BikeId before any check on whether the bike can be used.
		string ProductId = VehicleManager.Instance.Vehicles[BikeId].InAppPurchaseProductId;
		string Error;

		// There are three outcomes. A usable bike is switched to and the screen closed. A bike
		// with a product id starts a purchase, and a failure shows Error. Any other bike shows the
		// locked reason and plays the error sound.
		if (VehicleManager.Instance.CanUseVehicle(BikeId))
		{
			VehicleManager.Instance.OnVehicleChanged(BikeId);
			GameManager.Instance.CloseBikeSelectAction();
		}
		else if (!string.IsNullOrEmpty(ProductId))
		{
			// The counter rises before the result is known, so failed purchases are counted too.
			GameManager.Instance.TotalBikePurchaseAttempts++;
			if (!IAB_Manager.Instance.PurchaseItem(ProductId, out Error))
				MessagePopupManager.Instance.ShowMessage("Purchase Failed!", Error);
		}
		else
		{
			MessagePopupManager.Instance.ShowMessage("Bike Locked!", VehicleManager.Instance.GetLockedReason(BikeId));
			SoundManager.Instance.PlaySound(SoundManager.SoundList.ErrorSelect, 1f, 1f);
		}
	}

	void SelectControls(GameManager.ControlMethods Method)
	{
		// Settings and analytics are saved separately, each under its own key.
		SaveDataManager.Instance.PlayerSettings.ControlMethod = Method;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

		// The method is applied only after both saves, then play resumes.
		GameManager.Instance.SetControlMethod(Method);
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
		GameManager.Instance.SetPausedState(false);
	}
	#endregion
}
