/*
 * Tracks which level page and mode are centred in the level select views, and keeps the pagination
 * dot and the controller navigation buttons in step with it. On enable it subscribes to each
 * centring component and then restores each mode's last viewed page. A newly centred page triggers
 * a search that sets ActivePage and ActiveMode. JumpToPage, NextPage and PrevPage move between
 * pages, play a direction sound and save the page.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LevelSelectPageHandler : MonoBehaviour
{
	public int ActivePage { get; private set; }
	public int ActiveMode { get; private set; }

	/// <summary>
	/// Compared on each centring callback so that UpdateActivePage runs only when a different page
	/// becomes centred.
	/// </summary>
	private GameObject LastCenteredPage;

	public ScreenOptionHighlightHandler ScreenControllerNavigation;
	public List<UICenterOnChild> PageCentering = new List<UICenterOnChild>();

	void OnEnable()
	{
		foreach(UICenterOnChild center in PageCentering)
		{
			center.onCenter += OnPageCentering;
			center.onFinished += OnPageCenteringFinished;
		}

		StartCoroutine(NextFrameJumpToPage());
    }

	private IEnumerator NextFrameJumpToPage()
	{
		yield return new WaitForFixedUpdate();
		// PageCentering is indexed by mode, so it needs one entry for each mode.
		for (int i = 0; i < MissionManager.Instance.Modes.Count; i++)
		{
			JumpToPage(i, SaveDataManager.Instance.PlayerModes[i].LastViewedPage, false);
		}
    }

	void OnDisable()
	{
		foreach(UICenterOnChild center in PageCentering)
		{
			center.onCenter -= OnPageCentering;
			center.onFinished -= OnPageCenteringFinished;
		}
    }

	private void OnPageCentering(GameObject CenteredPage)
	{
		if (LastCenteredPage != CenteredPage)
		{
			LastCenteredPage = CenteredPage;
			OnPageCenteringStarted();
		}
    }

	void OnPageCenteringStarted()
	{
		UpdateActivePage();
    }

	void OnPageCenteringFinished()
	{
    }

    public void UpdateActivePage()
	{
		for (int i = 0; i < MissionManager.Instance.Modes.Count; i++) // Loop through each mode
		{
			for (int j = 0; j < ScreenManager.Instance.GeneratedModeData[i].LevelPages.Count; j++) //Loop through each page
			{
				if (LastCenteredPage == ScreenManager.Instance.GeneratedModeData[i].LevelPages[j].gameObject)
				{
					ActivePage = j;
					ActiveMode = i;
					// This break leaves only the page loop, so the remaining modes are still
					// searched. If nothing matches, the previous ActivePage and ActiveMode are
					// kept.
					break;
				}
			}
		}

		// Anchors the indicator to the active page's dot, with offsets that reach past the dot on
		// every side.
		ScreenManager.Instance.GeneratedModeData[ActiveMode].PaginationIndicator.SetAnchor(ScreenManager.Instance.GeneratedModeData[ActiveMode].PaginationDots[ActivePage].cachedGameObject, -.571f, -.571f, 1.571f, 1.571f);
		ScreenManager.Instance.GeneratedModeData[ActiveMode].PaginationIndicator.ResetAndUpdateAnchors();

		if (ScreenControllerNavigation.Buttons.Count >= 10)
		{
			ScreenControllerNavigation.ForceDefaultColours();

			List<LevelButtonData> LevelButtons = ScreenManager.Instance.GeneratedModeData[ActiveMode].LevelPages[ActivePage].LevelButtons;

			// Only the first LevelButtons.Count slots are replaced, so any later slots keep their
			// earlier entries.
			for (int i = 0; i < LevelButtons.Count; i++)
			{
				ScreenControllerNavigation.Buttons[i] = new ScreenButtons(LevelButtons[i].ColouredBackground, null, null, null, LevelButtons[i].ButtonHandler);
			}

			// Colours are stored after ForceDefaultColours, so the saved colours are the reset
			// ones.
			ScreenControllerNavigation.StoreButtonColours();

			ScreenControllerNavigation.RunSetup();
		}
		else
		{
			Debug.LogError("The LevelSelect ScreenOptionHighlightHandler should be setup with 10 list items" +
				" ready for the buttons to be added at runtime!");
		}
    }

	public void JumpToPage(int ModeID, int PageID, bool SlideIntoPlace = true)
	{
		// The sound compares against ActivePage even when ModeID differs from ActiveMode, and an
		// equal page plays no sound.
		if (PageID > ActivePage)
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.RightMove);
		}
		else if (PageID < ActivePage)
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.LeftMove);
		}
		// A huge spring strength makes the move finish at once. Resetting it to 8 afterwards lets
		// later centring slide.
		PageCentering[ModeID].springStrength = (SlideIntoPlace) ? 8 : float.MaxValue;
		PageCentering[ModeID].CenterOn(ScreenManager.Instance.GeneratedModeData[ModeID].LevelPages[PageID].transform);
		PageCentering[ModeID].springStrength = 8;

		// Saved on every jump and read back by the next OnEnable.
		SaveDataManager.Instance.PlayerModes[ModeID].LastViewedPage = PageID;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Modes);
    }

	public void NextPage()
	{
		int PageCount = ScreenManager.Instance.GeneratedModeData[ActiveMode].LevelPages.Count;
		// Wraps around: with 5 pages, index 4 goes to 0.
		JumpToPage(ActiveMode, ((ActivePage + 1) >= PageCount) ? 0 : ActivePage + 1);
	}

	public void PrevPage()
	{
		int PageCount = ScreenManager.Instance.GeneratedModeData[ActiveMode].LevelPages.Count;
		// Wraps around: with 5 pages, index 0 goes to 4.
		JumpToPage(ActiveMode, ((ActivePage - 1) < 0) ? PageCount - 1 : ActivePage - 1);
	}
}
