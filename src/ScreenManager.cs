/*
 * Shows and hides the game's screens and builds the mission select pages. Screens is indexed by
 * ScreenType. SetScreen either replaces every screen or stacks one over the others, and
 * OpenScreens records the order. SetScreen's choice also sets the in-level flag that IsIngame
 * returns. Start, which runs after MissionManager is set up, makes the pages and pagination dots
 * for each mode, ten missions to a page. UpdateMissionSelect fills in lock messages, names,
 * colours and stars.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour
{
	#region Singleton Pattern
	public static ScreenManager Instance;
	#endregion
	#region Screens
	public enum ScreenType
	{
		Menu,
		LevelSelect,
		MissionSelect,
		BikeSelect,
		Loading,
		ControlSelect,
		Ingame,
		Pause,
		Backscreen,
		MissionComplete,
		MissionFailed
	}

	/// <summary>
	/// Element i must be the screen for ScreenType i, from 0 for Menu to 10 for MissionFailed.
	/// SetScreen also compares the enum's order when setting the in-level flag.
	/// </summary>
	public List<GameObject> Screens = new List<GameObject>();

	// Shown screens in the order they were opened, the topmost last.
	private List<ScreenType> OpenScreens = new List<ScreenType>();
	private bool IsInLevel;
	#endregion
	#region Mission Select
	public class ModePages
	{
		public List<LevelPageRef> LevelPages = new List<LevelPageRef>();
		public UIWidget PaginationIndicator;
		public List<UIWidget> PaginationDots = new List<UIWidget>();
	}

	public LevelSelectPageHandler LevelSelectPages;
	public LevelPageRef LevelPageTemplate;
	public List<UIWidget> PaginationIndicators = new List<UIWidget>();
	public UIWidget PaginationDotTemplate;

	public List<ModePages> GeneratedModeData { get; private set; }

	private const int MissionsPerPage = 10;
	private const float UnlitStarAlpha = 0.2f;
	#endregion
	#region Unity Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
		GeneratedModeData = new List<ModePages>();
	}

	private void Start()
	{
		List<ModeData> Modes = MissionManager.Instance.Modes;
		for (int ModeIdx = 0; ModeIdx < Modes.Count; ModeIdx++)
		{
			ModePages Generated = new ModePages();
			// PaginationIndicators and PageCentering are indexed by mode, one entry for each mode.
			Generated.PaginationIndicator = PaginationIndicators[ModeIdx];
			// This is ceiling division: 23 missions give (23 + 9) / 10 = 3 pages, and 0 missions
			// give none.
			int PageCount = (Modes[ModeIdx].Missions.Count + MissionsPerPage - 1) / MissionsPerPage;
			for (int PageIdx = 0; PageIdx < PageCount; PageIdx++)
			{
				LevelPageRef Page = Instantiate(LevelPageTemplate, LevelSelectPages.PageCentering[ModeIdx].transform);
				// Pages sit side by side, one template width apart.
				Page.transform.localPosition = Vector3.right * LevelPageTemplate.SelfWidget.width * PageIdx;
				Generated.LevelPages.Add(Page);

				UIWidget Dot = Instantiate(PaginationDotTemplate, Generated.PaginationIndicator.transform.parent);
				// The dots are centred on the indicator's parent. 3 pages give offsets of -1, 0
				// and 1 times twice the dot width; 4 give -1.5, -0.5, 0.5 and 1.5.
				Dot.transform.localPosition = Vector3.right * PaginationDotTemplate.width * 2f * (PageIdx - (PageCount - 1) / 2f);
				Generated.PaginationDots.Add(Dot);
			}
			GeneratedModeData.Add(Generated);
		}
		// The first setup must run after all pages exist, because it hands each button its
		// mission.
		UpdateMissionSelect(true);
		SetMissionMode(MissionManager.Instance.ActiveModeId);
	}
	#endregion
	#region Screen Control Functions
	/// <summary>
	/// HideOthers false opens the screen over the ones shown; true leaves it the only one.
	/// </summary>
	public void SetScreen(ScreenType Type, bool HideOthers = true)
	{
		if (HideOthers)
		{
			// Replacing the screens empties the record, and every screen but Type is deactivated.
			OpenScreens.Clear();
			for (int i = 0; i < Screens.Count; i++)
			{
				if (i != (int)Type)
					Screens[i].SetActive(false);
			}
		}
		Screens[(int)Type].SetActive(true);
		// Removing before adding moves a screen that is already open to the top without listing it
		// twice.
		OpenScreens.Remove(Type);
		OpenScreens.Add(Type);

		// Pause, BikeSelect, Backscreen and Loading keep the level going.
		if (Type == ScreenType.Ingame || Type == ScreenType.ControlSelect)
			IsInLevel = true;
		else if (Type <= ScreenType.MissionSelect || Type >= ScreenType.MissionComplete)
			IsInLevel = false;
	}

	public void HideScreen(ScreenType Type)
	{
		// Hiding a screen leaves the in-level flag unchanged.
		Screens[(int)Type].SetActive(false);
		OpenScreens.Remove(Type);
	}

	public bool IsScreenActive(ScreenType Type)
	{
		return Screens[(int)Type].activeSelf;
	}

	public bool IsScreenTopmost(ScreenType Type)
	{
		// After HideScreen removes the top entry, the screen opened before it becomes topmost
		// again.
		return OpenScreens.Count > 0 && OpenScreens[OpenScreens.Count - 1] == Type;
	}

	public bool IsIngame()
	{
		return IsInLevel;
	}
	#endregion
	#region Mission Select Functions
	public void SetMissionMode(int ModeId)
	{
		MissionManager.Instance.SetActiveMode(ModeId);
		for (int ModeIdx = 0; ModeIdx < GeneratedModeData.Count; ModeIdx++)
		{
			// Only the chosen mode's pages and dots are shown; a ModeId with no generated mode
			// hides them all.
			LevelSelectPages.PageCentering[ModeIdx].gameObject.SetActive(ModeIdx == ModeId);
			PaginationIndicators[ModeIdx].transform.parent.gameObject.SetActive(ModeIdx == ModeId);
		}
	}

	/// <summary>
	/// IsFirstSetup also hands each button its mission and hides the buttons past a mode's last mission.
	/// </summary>
	public void UpdateMissionSelect(bool IsFirstSetup)
	{
		MissionManager Missions = MissionManager.Instance;
		for (int ModeIdx = 0; ModeIdx < GeneratedModeData.Count; ModeIdx++)
		{
			int ObtainedStars = Missions.GetObtainedStarCount(ModeIdx);
			int MissionCount = Missions.Modes[ModeIdx].Missions.Count;
			for (int PageIdx = 0; PageIdx < GeneratedModeData[ModeIdx].LevelPages.Count; PageIdx++)
			{
				LevelPageRef Page = GeneratedModeData[ModeIdx].LevelPages[PageIdx];
				// This is the stars needed for the page's first mission minus those obtained. If
				// 12 are needed and 9 obtained, it is 3 and the overlay shows; at zero or below
				// the page is open.
				int MissingStars = Missions.GetStarsRequired(ModeIdx, PageIdx * MissionsPerPage) - ObtainedStars;
				Page.LockedOverlay.SetActive(MissingStars > 0);
				Page.LockedMessage.text = "Earn [FFFF00]" + MissingStars + "[-] more " + (MissingStars == 1 ? "star" : "stars") + " to unlock these missions!";

				for (int ButtonIdx = 0; ButtonIdx < Page.LevelButtons.Count; ButtonIdx++)
				{
					LevelButtonData Button = Page.LevelButtons[ButtonIdx];
					// On page 1, button 3 is mission 13.
					int MissionId = PageIdx * MissionsPerPage + ButtonIdx;
					if (IsFirstSetup)
					{
						// Buttons past the last mission are hidden only on the first setup. Later
						// calls skip them with the check below.
						Button.Container.SetActive(MissionId < MissionCount);
						Button.ButtonHandler.ModeId = ModeIdx;
						Button.ButtonHandler.MissionId = MissionId;
					}
					if (MissionId >= MissionCount)
						continue;

					int Stars = Missions.GetStarRating(ModeIdx, MissionId);
					// The shown number counts from 1.
					Button.MissionID.text = (MissionId + 1).ToString();
					Button.MissionName.text = Missions.GetMissionData(ModeIdx, MissionId).MissionName;
					Button.ColouredBackground.color = Missions.GetMissionColour(ModeIdx, MissionId);
					// A rating of 2 lights the first two stars; the third stays at alpha 0.2.
					Button.Star1.alpha = (Stars >= 1) ? 1f : UnlitStarAlpha;
					Button.Star2.alpha = (Stars >= 2) ? 1f : UnlitStarAlpha;
					Button.Star3.alpha = (Stars >= 3) ? 1f : UnlitStarAlpha;
				}
			}
		}
	}
	#endregion
}
