using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller navigation of a screen's buttons. SelectedID -1 means nothing is highlighted, and
/// IsSetup false makes Update reapply StartingSelection once a controller is available.
/// </summary>
public class ScreenOptionHighlightHandler : MonoBehaviour 
{
	public List<ScreenButtons> Buttons = new List<ScreenButtons>();

	private int SelectedID;
	public int StartingSelection;
	public bool IsPopupMessage;
	public ScreenManager.ScreenType ScreenType;

	private bool IsSetup;

	private void Awake()
	{
		// Awake runs before OnEnable, so the unhighlighted colours are captured before
		// ChangeSelection tints anything.
		StoreButtonColours();
	}

	private void OnEnable()
	{
		RunSetup();
	}

	public void StoreButtonColours()
	{
		for (int i = 0; i < Buttons.Count; ++i)
		{
			if (Buttons[i].ButtonSprite != null)
			{
				Buttons[i].DefaultColor = Buttons[i].ButtonSprite.color;
			}
			else if (Buttons[i].IASTexture != null)
			{
				Buttons[i].DefaultColor = Buttons[i].IASTexture.color;
			}
		}
	}

	// Just a wrapper for changing the selection when we create it
	public void RunSetup()
	{
		IsSetup = false;
		SelectedID = StartingSelection;

		if (InputManager.Instance.IsControllerAvailable)
		{
			ChangeSelection();
		}
		else
		{
			// Disables the button
			SelectedID = -1;
			ChangeSelection();
			// ChangeSelection sets IsSetup, so it is cleared again here; otherwise a controller
			// plugged in later would not apply StartingSelection.
			IsSetup = false;
		}
	}

	private void Update()
	{
		if (IsPopupMessage)
		{
			// If we are a message popup but the popup is not open do nothing
			if (!MessagePopupManager.Instance.Container.activeSelf)
			{
				return;
			}
		}
		else
		{
			// If the screen is not topmost do nothing
			if (MessagePopupManager.Instance.Container.activeSelf)
			{
				return;
			}

			if (!ScreenManager.Instance.IsScreenTopmost(ScreenType))
			{
				return;
			}
		}

		if (InputManager.Instance.IsControllerAvailable)
		{
			// Check for selection setup incase controller
			// was not plugged in when this screen spawned
			if (!IsSetup)
			{
				// Runs once per controller connection, because ChangeSelection sets IsSetup.
				SelectedID = StartingSelection;
				ChangeSelection();
			}

			float VerticalLocal = InputManager.Instance.GetMenuNavigation();
			bool ConfirmButton = InputManager.Instance.GetMenuConfirm();

			if (VerticalLocal > 0.0f)
			{
				// Ternery
				SelectedID = SelectedID + 1 > Buttons.Count - 1 ? 0 : SelectedID + 1;
				ChangeSelection();
			}
			else if (VerticalLocal < 0.0f)
			{
				// Ternery
				SelectedID = SelectedID - 1 < 0 ? Buttons.Count - 1 : SelectedID - 1;
				ChangeSelection();
			}
			else if (ConfirmButton && SelectedID >= 0)
			{
				// Screen can tell us what sort of button we are
				// so it can fire the correct event
				if (Buttons[SelectedID].ButtonEvent != null)
				{
					Buttons[SelectedID].ButtonEvent.OnControllerSelect();
				}
				else if (Buttons[SelectedID].IASHandler != null)
				{
					Buttons[SelectedID].IASHandler.OnControllerSelect();
				}
				else if (Buttons[SelectedID].LevelButtonEvent != null)
				{
					Buttons[SelectedID].LevelButtonEvent.OnControllerSelect();	
				}
			}
		}
		else
		{
			// Controller was disconnected, disable all
			// buttons by setting the ID out of range
			if (IsSetup)
			{
				// Only runs on the first frame after disconnect, since IsSetup is false from then
				// on.
				SelectedID = -1;
				ChangeSelection();
			}

			IsSetup = false; // Allow the screen to reset indexes its controller is re-inserted
		}
	}

	// Use this to reset the IAS when closing the screen
	public void ForceDefaultColours()
	{
		for (int i = 0; i < Buttons.Count; ++i)
		{
			if (Buttons[i].ButtonSprite != null)
			{
				Buttons[i].ButtonSprite.color = Buttons[i].DefaultColor;
			}
			else if (Buttons[i].IASTexture != null)
			{
				Buttons[i].IASTexture.color = Buttons[i].DefaultColor;
			}
		}
	}

	public void ChangeSelection()
	{
		// On a TV build skip an ad button that has no texture loaded,
		// if nothing else remains ignore the controller
		if (SelectedID >= 0)
		{
			if (GameManager.Instance.IsAndroidTVBuild)
			{
				for (int i = 0; i < Buttons.Count; ++i)
				{
					if (i == SelectedID)
					{
						if (Buttons[i].ButtonSprite != null)
						{
							break;
						}
						else if (Buttons[i].IASTexture != null && Buttons[i].IASTexture.mainTexture == null)
						{
							int OldSelectedID = SelectedID;
							// Moves on to the next button and keeps checking while later indices
							// follow; a wrap back to 0 isn't rechecked.
							SelectedID = SelectedID + 1 > Buttons.Count - 1 ? 0 : SelectedID + 1;

							// Ignore the controller if we can't find anything to select
							if (SelectedID == OldSelectedID)
							{
								SelectedID = -1;
								// With -1 the TV check is skipped and every button returns to its
								// default colour.
								ChangeSelection();
								IsSetup = false;
								return;
							}
						}
					}
				}
			}	
		}

		// Loop over the buttons and set the highlighted state
		for (int i = 0; i < Buttons.Count; ++i)
		{
			if (Buttons[i].ButtonSprite != null)
			{
				// Sprite and ad texture use different highlight tints.
				Buttons[i].ButtonSprite.color = i == SelectedID ? new Color(0.53f, 0.25f, 0.0f, 0.59f) : Buttons[i].DefaultColor;
			}
			else if (Buttons[i].IASTexture != null)
			{
				Buttons[i].IASTexture.color = i == SelectedID ? new Color(0.89f, 0.6f, 0.24f, 1.0f) : Buttons[i].DefaultColor;
			}
		}
		
		IsSetup = true;
	}
}
