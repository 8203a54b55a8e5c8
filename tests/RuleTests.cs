/*
 * Rule tests grouped by area share the RuleTest helpers. Move formats a position into a move
 * command, GiveStars spreads stars over a mode's missions, and CloseUnlockPopup dismisses the
 * unlock popup that granting stars can raise. Mission tests check star ratings from times and
 * distances, fail conditions, prompts and next-level limits. Progress tests check page locks, bike
 * unlock reasons and the loading of saved data. Screen tests check when the game counts as in-game
 * and how the back screen stacks.
 */
using System;
using UnityEngine;
using Xunit;
using ST = ScreenManager.ScreenType;

/// <summary>Shared helpers of the rule tests.</summary>
public abstract class RuleTest : GameTest
{
	protected static bool On(ST Type) { return ScreenManager.Instance.IsScreenActive(Type); }

	protected static void Move(string Name, Vector3 P)
	{
		// Invariant formatting keeps a dot as decimal separator in any culture, so each coordinate
		// stays one number for the command parser.
		Do(FormattableString.Invariant($"move {Name} {P.x} {P.y} {P.z}"));
	}

	/// <summary>Gives a mode N stars, at most 3 a mission from its first mission on.</summary>
	protected static void GiveStars(int Mode, int N)
	{
		// N drops by 3 per mission: GiveStars(0, 7) gives missions 0 and 1 three stars each and
		// mission 2 one; an N of 0 or less sets nothing.
		for (int i = 0; N > 0; i++, N -= 3) MissionManager.Instance.SetStarRating(Mode, i, Math.Min(3, N));
	}

	/// <summary>Closes the "New bike unlocked!" popup that unlocks out of a level bring up.</summary>
	protected static void CloseUnlockPopup()
	{
		// The short wait gives the popup time to appear before it is checked.
		Do("wait 0.1");
		Assert.Contains("popup: New bike unlocked!", Shown());
		Do("tap PopupOk");
	}
}

public class MissionRuleTests : RuleTest
{
	static MissionManager Mm { get { return MissionManager.Instance; } }

	// The bike Behind metres behind the mission's AI vehicle; the objective bar is read the frame after.
	static void Behind(float D)
	{
		// The offset runs along world z, not along the van's heading.
		Move("Bike0", Obj("AIVan(Clone)").transform.position - new Vector3(0, 0, D));
	}

	[Theory]
	[InlineData(40f, 3, null)]
	[InlineData(47f, 2, "[FFFF00]2.0")]
	[InlineData(100f, 1, "[FFFF00]10[-] seconds faster")]
	public void TimedMissionStarsFollowTheTimes(float Time, int Stars, string Faster)
	{
		// Mission time is set before the bike reaches the destination at (-200, 0, 245). A time of
		// 40 earns 3 stars with no faster line, 47 earns 2 with 2.0 shown, and 100 earns 1 with 10
		// seconds faster.
		Mission(0, 1);
		Mm.ActiveTimeInMission = Time;
		Do("move Bike0 -200 0 245", "wait 3");
		Assert.True(On(ST.MissionComplete));
		Assert.Equal(Stars, Mm.GetStarRating(0, 1));
		if (Faster == null) Assert.DoesNotContain("faster", Text("CompleteMessage"));
		else Assert.Contains(Faster, Text("CompleteMessage"));
	}

	[Theory]
	[InlineData(2, 100f, "Escort (Far)", 3, null)]
	[InlineData(2, 110f, "Escort (Far)", 2, null)]
	[InlineData(2, 140f, "Escort (Very Far)", 1, null)]
	[InlineData(3, 75f, "Suspect (Far)", 2, null)]
	[InlineData(3, 90f, "Suspect (Very Far)", 1, null)]
	[InlineData(3, 105f, "Suspect (Mission Failed!)", 0, "You lost the suspect!")]
	[InlineData(4, 35f, "Spook meter (Very close!)", 1, null)]
	[InlineData(4, 55f, "Spook meter (Close)", 2, null)]
	[InlineData(4, 100f, "Spook meter (Good)", 3, null)]
	[InlineData(4, 150f, "Spook meter (Far)", 2, null)]
	[InlineData(4, 170f, "Spook meter (Very far!)", 1, null)]
	[InlineData(4, 190f, "Spook meter (Target lost!)", 0, "You lost the suspect!")]
	public void DistanceMissionsRateTheWorstDistance(int Id, float Distance, string Bar, int Stars, string Failure)
	{
		Mission(0, Id);
		Behind(Distance);
		// Mission 4 reports on the spook meter, the others on the objective bar; the label names
		// the distance band.
		Assert.Equal(Bar, Text(Id == 4 ? "SpookText" : "ObjectiveText"));
		// A zero-star band is a fail band: the mission fails within 4 s with the lost-suspect
		// message.
		if (Stars == 0)
		{
			Do("wait 4");
			Assert.True(On(ST.MissionFailed));
			Assert.Contains(Failure, Text("FailedMessage"));
			return;
		}
		// Marking the AI vehicle arrived ends the mission, and the rating follows the band the
		// bike was in, as the cases show: 100 behind in Escort gives 3 and 140 gives 1.
		Mm.GetMissionData().ActiveAIVehicle.HasReachedDestination = true;
		Do("wait 3");
		Assert.True(On(ST.MissionComplete));
		Assert.Equal(Stars, Mm.GetStarRating(0, Id));
	}

	[Theory]
	[InlineData(239f, "Destination (11m)", false)]
	[InlineData(-120f, "Destination (370m)", false)]
	[InlineData(-130f, null, true)]
	public void DestinationCompletesOnlyWithin10mAndFailsPast1Point5Times(float Z, string Bar, bool Fails)
	{
		Mission(0, 1);
		// At z 239 the bar reads 11 m and at -120 it reads 370 m, and in both cases the mission
		// goes on. At -130 the mission fails as wrong way and is no longer active.
		Move("Bike0", new Vector3(-200, 0, Z));
		Do("wait 3");
		if (Fails) Assert.Contains("You drove the wrong way!", Text("FailedMessage"));
		else Assert.Equal(Bar, Text("ObjectiveText"));
		Assert.Equal(Fails, On(ST.MissionFailed));
		Assert.Equal(!Fails, Mm.IsActiveInMission);
	}

	[Fact]
	public void ARetryKeepsTheBestRatingAndEndButtonsWaitFiveSeconds()
	{
		Mission(0, 1);
		Mm.ActiveTimeInMission = 10;
		Do("move Bike0 -200 0 245", "wait 3");
		// The end buttons take no taps for the first 5 s: tapping at 3 s throws, while at 7.5 s it
		// works.
		Assert.ThrowsAny<Exception>(() => Do("tap RetryComplete"));
		Do("wait 4.5", "tap RetryComplete", "wait 3");
		// The retry at 100 s earns 1 star, but the stored rating keeps the earlier 3; both runs
		// count as passes and attempts.
		Mm.ActiveTimeInMission = 100;
		Do("move Bike0 -200 0 245", "wait 3");
		Assert.Equal(1, Mm.LastStarRating);
		Assert.Equal(3, Mm.GetStarRating(0, 1));
		Assert.Equal(2, Mm.GetTotalPasses(0, 1));
		Assert.Equal(2, Mm.GetTotalAttempts(0, 1));
	}

	[Fact]
	public void MovementTutorialWaitsTwentySecondsForUntouchedControls()
	{
		Mission(0, 4);
		// Mission 4 opens with its distance tutorial. In mission 2 the tutorial is hidden at 17 s,
		// shows Go! by 22 s with the controls untouched, and stays hidden when W is pressed.
		Assert.True(Obj("Tutorial").activeSelf);
		Assert.Equal("[FFFF00]Keep your distance![-]\nNot too close, not too far.", Text("TutorialText"));
		Do("tap PauseButton", "tap QuitLevel", "tap Mission0_2", "wait 17");
		Assert.False(Obj("Tutorial").activeSelf);
		Do("wait 5");
		Assert.Equal("[FFFF00]Go![-]", Text("TutorialText"));
		Do("tap PauseButton", "tap QuitLevel", "tap Mission0_2", "wait 3", "key W", "wait 21");
		Assert.False(Obj("Tutorial").activeSelf);
	}

	[Fact]
	public void SkipPromptCountsThisMissionsFailsAndComesOnce()
	{
		// Fails of mission 0 do not count toward mission 1. With 3 earlier fails there, the 4th
		// and 6th failed run bring no prompt and only the 5th does.
		for (int i = 0; i < 4; i++) Mm.IncTotalFails(0, 0);
		for (int i = 0; i < 3; i++) Mm.IncTotalFails(0, 1);
		Mission(0, 1);
		for (int Fails = 4; Fails <= 6; Fails++)
		{
			Do("move Bike0 -200 0 -150", "wait 4");
			Assert.Equal(Fails == 5, Shown().Contains("popup: Having Trouble?"));
			if (Fails == 5) Do("tap PopupNo");
			Do("wait 5", "tap RetryFailed", "wait 3");
		}
	}

	[Theory]
	[InlineData(19, 8, "Level Locked!")]
	[InlineData(23, 16, "More levels coming soon!")]
	public void NextLevelStopsAtLockedAndMissingLevels(int Id, int Stars, string Popup)
	{
		// With 8 stars the mission after 19 is locked, and with 16 there is no mission after 23.
		// Grants of 12 or more also unlock a bike, whose popup is closed first.
		GiveStars(0, Stars);
		if (Stars >= 12) CloseUnlockPopup();
		Do("tap Play", "tap Missions0", "wait 0.2", "tap NextPage", "wait 0.2");
		if (Id >= 20) Do("tap NextPage", "wait 0.2");
		Do("tap Mission0_" + Id, "wait 3", "tap ChooseJoystick");
		// The mission is completed through the manager, and next is tapped after the 5 s button
		// delay; the active id stays the same, so next did not move on.
		Mm.OnMissionComplete(false);
		Do("wait 5.5", "tap NextLevel", "wait 3");
		Assert.Contains("popup: " + Popup, Shown());
		Assert.Equal(Id, Mm.ActiveMissionId);
	}
}

public class ProgressRuleTests : RuleTest
{
	static VehicleManager Vm { get { return VehicleManager.Instance; } }

	[Fact]
	public void PagesLockByTheModesOwnStarsAndWrapAround()
	{
		// Mode 0 with 7 stars is one short of its second page, and mode 1's 9 stars do not count
		// for it. One star on mission 5 lifts the lock. The third page asks 8 more, the fifth
		// button on it is hidden, and the next page after it shows the first mission again.
		Do("tap Play", "tap Missions0", "wait 0.2", "tap NextPage", "wait 0.2");
		GiveStars(0, 7);
		GiveStars(1, 9);
		CloseUnlockPopup();
		Assert.Contains("LockedText: Earn [FFFF00]1[-] more star to unlock these missions!", Shown());
		Assert.ThrowsAny<Exception>(() => Do("tap Mission0_10"));
		MissionManager.Instance.SetStarRating(0, 5, 1);
		Assert.DoesNotContain("LockedText", Shown());
		Do("tap NextPage", "wait 0.2");
		Assert.Contains("LockedText: Earn [FFFF00]8[-] more stars", Shown());
		Assert.False(ScreenManager.Instance.GeneratedModeData[0].LevelPages[2].LevelButtons[4].Container.activeSelf);
		Do("tap NextPage", "wait 0.2");
		Assert.Contains("Evidence Sweep 1", Shown());
		Do("tap MissionBack", "tap Missions1", "wait 0.2", "tap NextPage", "tap NextPage", "wait 0.2");
		Assert.Contains("LockedText: Earn [FFFF00]7[-] more stars to unlock these missions!", Shown());
	}

	[Fact]
	public void EachUnlockMethodTellsWhatIsMissing()
	{
		// With these values each locked bike names its shortfall: 5 − 3.8 = 1.2 miles, 2 − 0.5 =
		// 1.5 session miles, 12 − 9 = 3 stars, 6 − 2 = 4 mode stars, then a pass of Takedown 1.
		Vm.TotalDriveDistance = 3.8f;
		Vm.TotalDriveDistanceSession = 0.5f;
		GiveStars(0, 7);
		GiveStars(1, 2);
		Do("tap Bikes");
		string[] Reasons = { "driving [FFFF00]1.2 more miles![-]", "driving [FFFF00]1.5 more miles this session![-]", "earning [FFFF00]3 more stars![-]",
			"earning [FFFF00]4 more mission stars in mode![-]", "completing [FFFF00]Takedown 1[-] in [FFFF00]Patrol[-]!" };
		for (int i = 1; i < 6; i++)
		{
			Do("tap BikeRight");
			Assert.StartsWith("(Unlock by " + Reasons[i - 1] + ")", Text("BikeInfo"));
			Assert.True(Obj("Lock" + i).activeSelf);
		}
		Vm.TotalDriveDistance = 5;
		Vm.TotalDriveDistanceSession = 2;
		GiveStars(1, 6);
		MissionManager.Instance.IncTotalPasses(0, 5);
		CloseUnlockPopup();
		Do("tap CloseBikes", "tap ModeBack", "tap Bikes");
		for (int i = 1; i < 6; i++) Assert.False(Obj("Lock" + i).activeSelf);
	}

	[Fact]
	public void ABikeEarnedAtAMissionsEndIsAnnouncedOutOfTheLevel()
	{
		// The 11 stars granted plus the rating this mission earns unlock bike 3, announced by
		// popup once the level ends.
		GiveStars(0, 11);
		Mission(0, 7);
		Do("move Bike0 -200 0 245", "wait 3");
		Assert.True(Vm.CanUseVehicle(3));
		Assert.Contains("popup: New bike unlocked! | Highway has been unlocked!", Shown());
	}

	[Fact]
	public void SessionMilesUnlockIsLostOnRelaunchTotalMilesKept()
	{
		// Both distances sit just under their thresholds, so 3 s of riding crosses both. After
		// Restart the total-miles bike stays unlocked, while the session bike locks again even
		// though its unlock timestamp stays saved.
		Vm.TotalDriveDistance = 4.99f;
		Vm.TotalDriveDistanceSession = 1.99f;
		FreeRide(0);
		Do("key W", "wait 3", "unkey W");
		Assert.Equal("New bike unlocked!\nCruiser", Text("MessageText"));
		Assert.True(Vm.Vehicles[2].IsUnlocked);
		Restart();
		Assert.True(Vm.Vehicles[1].IsUnlocked);
		Assert.False(Vm.Vehicles[2].IsUnlocked);
		Assert.True(SaveDataManager.Instance.PlayerVehicleData[2].UnlockTimestamp > 0);
	}

	[Fact]
	public void PlayTimePromptsSkipWhatThePlayerAlreadyDid()
	{
		// Having seen the bikes and played a mission first, a player at 13 minutes of play gets
		// neither prompt.
		Do("tap Bikes", "tap CloseBikes", "tap Missions0", "wait 0.2", "tap Mission0_0", "wait 3", "tap ChooseJoystick", "tap PauseButton", "tap QuitLevel");
		SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime = 13 * 60;
		Do("tap MissionBack", "tap FreeRide0", "wait 4");
		Assert.True(On(ST.Ingame));
		Assert.DoesNotContain("popup:", Shown());
	}

	[Fact]
	public void ShorterSavedListsAreFilledOutAndValuesReadBack()
	{
		// The saved lists hold one mode and one vehicle. After Restart they are padded to 2 modes
		// of 24 missions and 6 vehicles. The saved values are read back, and an added vehicle has
		// timestamp -1.
		PlayerPrefs.SetString("SavedData_Modes", JsonUtility.ToJson(new SaveDataManager.ModeStoreList
		{
			Modes = { new ModeStore { Missions = { new MissionStore(true, 2, 1, 4, 3) }, LastViewedPage = 1 } }
		}));
		PlayerPrefs.SetString("SavedData_VehicleData", JsonUtility.ToJson(new SaveDataManager.VehicleStoreList
		{
			Vehicles = { new VehicleStore { MilesDriven = 1.5f, UnlockTimestamp = 100 } }
		}));
		SaveDataManager S = SaveDataManager.Instance;
		S.PlayerSettings.ControlMethod = GameManager.ControlMethods.Tilt;
		S.PlayerSettings.SoundEnabled = false;
		S.PlayerAnalytics.HasSelectedControls = true;
		S.PlayerAnalytics.TotalFailed = 7;
		S.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		S.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		Restart();
		S = SaveDataManager.Instance;
		Assert.Equal(2, S.PlayerModes.Count);
		Assert.All(S.PlayerModes, M => Assert.Equal(24, M.Missions.Count));
		MissionStore Saved = S.PlayerModes[0].Missions[0];
		Assert.Equal(new object[] { true, 2, 1, 4, 3 }, new object[] { Saved.IsCompleted, Saved.TotalPasses, Saved.TotalFails, Saved.TotalAttempts, Saved.StarRating });
		Assert.Equal(1, S.PlayerModes[0].LastViewedPage);
		Assert.Equal(6, S.PlayerVehicleData.Count);
		Assert.Equal(1.5f, S.PlayerVehicleData[0].MilesDriven);
		Assert.Equal(100, S.PlayerVehicleData[0].UnlockTimestamp);
		Assert.Equal(-1, S.PlayerVehicleData[5].UnlockTimestamp);
		Assert.Equal(7, S.PlayerAnalytics.TotalFailed);
		Assert.False(S.PlayerSettings.SoundEnabled);
		// A saved Tilt control method shows the tilt controls, and the single 3-star mission gives
		// a star count of 3.
		Assert.True(Obj("TiltControls").activeSelf);
		Assert.Equal(3, MissionManager.Instance.GetObtainedStarCount());
	}
}

public class ScreenRuleTests : RuleTest
{
	static bool Ingame { get { return ScreenManager.Instance.IsIngame(); } }

	[Fact]
	public void IngameHoldsFromTheRideUntilAMenuScreen()
	{
		// IsIngame turns true only once the ride has loaded after the 3 s wait. It stays true
		// through the HUD bike screen, the water reload and pause. It turns false after quitting
		// to the menus or after a mission failure.
		Assert.False(Ingame);
		Do("tap Play", "tap FreeRide0");
		Assert.False(Ingame);
		Do("wait 3");
		Assert.True(Ingame);
		Do("tap ChooseJoystick", "tap HudBikes");
		Assert.True(Ingame);
		Do("tap CloseBikes");
		Assert.True(On(ST.Ingame));
		Do("trigger Bike0 Water0");
		Assert.True(On(ST.Loading) && Ingame);
		Do("wait 3", "tap PauseButton");
		Assert.True(Ingame);
		Do("tap QuitLevel");
		Assert.False(Ingame);
		Do("tap ModeBack", "tap Bikes");
		Assert.False(Ingame);
		Do("tap CloseBikes");
		Assert.True(On(ST.LevelSelect));
		Do("tap Missions0", "wait 0.2", "tap Mission0_1", "wait 3");
		MissionManager.Instance.OnMissionFailed(false);
		Do("wait 0.1");
		Assert.False(Ingame);
	}

	[Fact]
	public void BackKeyStacksTheBackscreenOverTheTopScreen()
	{
		ScreenManager Sm = ScreenManager.Instance;
		// Escape puts the back screen on top while the menu stays active. In a ride the first
		// Escape pauses and the second stacks the back screen over pause, and closing it leaves
		// the game paused at timeScale 0.
		Do("key Escape", "wait 0.3");
		Assert.True(On(ST.Menu) && Sm.IsScreenTopmost(ST.Backscreen));
		Do("unkey Escape", "tap CloseBack");
		Assert.True(Sm.IsScreenTopmost(ST.Menu));
		FreeRide(0);
		Do("key Escape", "unkey Escape", "key Escape", "unkey Escape");
		Assert.True(On(ST.Pause) && Sm.IsScreenTopmost(ST.Backscreen));
		Do("tap CloseBack");
		Assert.True(Sm.IsScreenTopmost(ST.Pause));
		Assert.Equal(0f, Time.timeScale);
	}
}
