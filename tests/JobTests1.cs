/*
 * Plays the game through host commands, one job per test, and checks screens, labels, saved data
 * and engine state against expected values. Each test starts from the fresh launch GameTest sets
 * up. Restart replays a second launch on the same save folder, so asserts after it check what was
 * persisted. Small helpers read the active screen and a mixer parameter, move objects by command
 * and trail a mission target at a fixed distance. Several tests reuse numbers met in others, such
 * as star counts and bike indexes, and those links are noted where they occur.
 */
using System.Globalization;
using UnityEngine;
using Xunit;
using ST = ScreenManager.ScreenType;

/// <summary>
/// Tests run one at a time, as GameTest's assembly attribute sets, because they drive static
/// singletons and a process-wide environment variable.
/// </summary>
public class JobTests1 : GameTest
{
	/// <summary>
	/// More than one screen can be active at once, as the back screen over the level select in
	/// Job17 shows.
	/// </summary>
	protected static bool On(ST Type) { return ScreenManager.Instance.IsScreenActive(Type); }

	/// <summary>
	/// Reads a named parameter of the first audio mixer; Job20 expects MasterVolume at -80 with
	/// sound off and 0 with it on.
	/// </summary>
	protected static float Mixer(string Name)
	{
		float V;
		SoundManager.Instance.AudioMixers[0].GetFloat(Name, out V);
		return V;
	}

	protected static void MoveTo(string Name, Vector3 P)
	{
		// InvariantCulture keeps the decimal point a dot, so a locale's decimal comma never
		// reaches the command text.
		Do(string.Format(CultureInfo.InvariantCulture, "move {0} {1} {2} {3}", Name, P.x, P.y, P.z));
	}

	/// <summary>Keeps the bike Behind metres behind the target (along -z) until the level ends.</summary>
	protected static void Trail(string Target, float Behind)
	{
		// 600 steps of 0.1 s cap the trail at 60 s of game time if the level never ends; Behind 60
		// puts the bike at the target's z minus 60.
		for (int i = 0; i < 600 && MissionManager.Instance.IsActiveInMission; i++)
		{
			MoveTo("Bike0", Obj(Target).transform.position + Vector3.back * Behind);
			Do("wait 0.1");
		}
	}

	[Fact]
	public void Job01_StartTheGame()
	{
		// Sets state through the save APIs and prefs, then Restart checks that a second launch
		// reads it back: muted menu music, the kept camera angle and last bike, bikes 1 and 4
		// unlocked, 2 and 3 still locked.
		Do("tap Sound");
		MissionManager.Instance.SetStarRating(1, 0, 3);
		MissionManager.Instance.SetStarRating(1, 1, 3);
		SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = 4;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		// 5 miles is the distance Job15 reports the Cruiser needs, and Job15 picks Bike1 after
		// setting this same value.
		PlayerPrefs.SetFloat("DriveDistance", 5f);
		PlayerPrefs.SetInt("CameraAngle", 3);
		Restart();
		Do("wait 0.5");
		Assert.True(On(ST.Menu));
		Assert.Contains("sounds (muted): MenuMusic", Shown());
		Assert.True(GameManager.Instance.IsMapsReady);
		Assert.True(Obj("Map0Content").activeSelf);
		Assert.False(Obj("Map1Content").activeSelf);
		Assert.Equal(3, CameraManager.Instance.CameraAngle);
		Assert.Equal(4, SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID);
		var V = VehicleManager.Instance.Vehicles;
		Assert.True(V[1].IsUnlocked && V[4].IsUnlocked);
		Assert.False(V[2].IsUnlocked || V[3].IsUnlocked);
	}

	[Fact]
	public void Job02_FreeRide()
	{
		Do("tap Play", "tap FreeRide1");
		Assert.True(On(ST.Loading));
		// Three seconds after the tap the map is built: 300 traffic vehicles, only map 1's
		// content, the bike at MainScene.FreeSpawn, and the control choice waiting.
		Do("wait 3");
		Assert.True(On(ST.ControlSelect));
		Assert.Equal(300, TrafficLaneManager.Instance.TotalAIVehicles);
		Assert.True(Obj("Map1Content").activeSelf);
		Assert.False(Obj("Map0Content").activeSelf);
		Assert.Equal(MainScene.FreeSpawn, Obj("Bike0").transform.position);
		Do("tap ChooseJoystick", "wait 0.5");
		Assert.True(On(ST.Ingame));
		// Half a second after controls are chosen, the camera must sit within 0.5 to 10 units of
		// the bike.
		Assert.InRange(Vector3.Distance(Obj("MainCamera").transform.position, Obj("Bike0").transform.position), 0.5f, 10f);
	}

	[Fact]
	public void Job03_ChooseControls()
	{
		Do("tap Play", "tap FreeRide0", "wait 3", "tap ChooseTilt");
		Assert.True(On(ST.Ingame));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Obj("TiltControls").activeSelf);
		Assert.False(Obj("ButtonControls").activeSelf);
		Do("tap PauseButton", "tap QuitLevel");
		// After the restart, the saved tilt choice is expected to skip the control screen and go
		// straight to riding.
		Restart();
		Do("tap Play", "tap FreeRide0", "wait 3");
		Assert.True(On(ST.Ingame));
		Assert.False(On(ST.ControlSelect));
		Assert.True(Obj("TiltControls").activeSelf);
		Assert.False(Obj("ButtonControls").activeSelf);
	}

	[Fact]
	public void Job04_RideTheBike()
	{
		FreeRide(0);
		Do("press Accelerate", "press SteerRight", "wait 4", "release SteerRight");
		// Four seconds of throttle and right steer must give a non-zero whole mph, some miles, and
		// a heading at least 10 degrees off 0 either way.
		Assert.Matches(@"^[1-9]\d* mph$", Text("Speed"));
		Assert.NotEqual("0.00 miles", Text("Miles"));
		Assert.InRange(Obj("Bike0").transform.eulerAngles.y, 10f, 350f);
		Do("release Accelerate", "key S", "wait 0.2");
		Assert.True(Skidmarks.Instance.LastSkidmarkUID > 0);
		// Reversing shows a positive speed and adds miles
		Do("wait 3");
		// Distance is sampled after three seconds in reverse, so the next two seconds must add to
		// it.
		float Reversing = VehicleManager.Instance.TotalDriveDistanceSession;
		Do("wait 2", "unkey S");
		Assert.Matches(@"^[1-9]\d* mph$", Text("Speed"));
		Assert.True(VehicleManager.Instance.TotalDriveDistanceSession > Reversing);
		// Moving to z 1010 is expected to carry the bike round to below z -900.
		Do("move Bike0 0 0 1010");
		Assert.True(Obj("Bike0").transform.position.z < -900);
		Do("tap PauseButton", "tap QuitLevel");
		float Miles = VehicleManager.Instance.TotalDriveDistanceSession;
		Assert.True(Miles > 0);
		Restart();
		// Compared to 4 decimal places, so float rounding through the save can't fail it.
		Assert.Equal(Miles, VehicleManager.Instance.TotalDriveDistance, 4);
		Assert.Equal(Miles, SaveDataManager.Instance.PlayerVehicleData[0].MilesDriven, 4);
	}

	[Fact]
	public void Job05_UnlockBikes()
	{
		FreeRide(0);
		Do("key W", "key N");
		// With the keys held, the loop waits at most 120 one-second steps for bike 2 and stops
		// once it unlocks.
		for (int i = 0; i < 120 && !VehicleManager.Instance.Vehicles[2].IsUnlocked; i++) Do("wait 1");
		Assert.Equal("New bike unlocked!\nInterceptor", Text("MessageText"));
		Assert.True(Get<TweenColor>("HudBikes").enabled);
		Do("tap PauseButton", "tap QuitLevel");
		Restart();
		Assert.True(SaveDataManager.Instance.PlayerVehicleData[2].UnlockTimestamp > 0);
	}

	[Fact]
	public void Job06_MissionSelect()
	{
		Do("tap Play", "tap Missions0", "wait 0.2");
		string S = Shown();
		Assert.Contains("Level1Name: Rapid Response 1", S);
		Assert.DoesNotContain("LockedText", S);
		LevelButtonData B = ScreenManager.Instance.GeneratedModeData[0].LevelPages[0].LevelButtons[1];
		// Button 1 on page 0 is tinted as playable, and its first star is dimmed to 0.2, the alpha
		// Job13 also expects for an unearned star.
		Assert.Equal(new Color(0.33f, 1f, 0.31f, 0.51f), B.ColouredBackground.color);
		Assert.Equal(0.2f, B.Star1.alpha);
		Do("tap NextPage", "wait 0.5");
		S = Shown();
		Assert.Contains("Level0Id: 11", S);
		// A fresh save needs 8 stars for this second page; Job13 reaches exactly that with 3 + 3 +
		// 2.
		Assert.Contains("LockedText: Earn [FFFF00]8[-] more stars to unlock these missions!", S);
		// ThrowsAny accepts either a Run that throws or one that returns false, since Do's failed
		// Assert.True is itself an exception.
		Assert.ThrowsAny<System.Exception>(() => Do("tap Mission0_10"));
		Do("tap PrevPage", "wait 0.5");
		Assert.Contains("Level1Name: Rapid Response 1", Shown());
		Do("tap PrevPage", "wait 0.5");
		// A second PrevPage moves on to a page asking 16 stars; after the restart the select is
		// expected to reopen there, showing level id 21 first.
		Assert.Contains("LockedText: Earn [FFFF00]16[-] more stars", Shown());
		Restart();
		Do("tap Play", "tap Missions0", "wait 0.2");
		Assert.Contains("Level0Id: 21", Shown());
	}

	[Fact]
	public void Job07_CollectMission()
	{
		Mission(0, 0);
		Do("wait 1");
		// The collect mission spawns three pickups; moving 400 units off to the side brings up the
		// arrow and a warning.
		Assert.Equal(3, Object.FindObjectsOfType<CollectableHandler>().Length);
		Assert.Equal("Evidence (0 / 3)", Text("ObjectiveText"));
		Do("move Bike0 400 0 -100");
		Assert.True(Obj("Arrow").activeSelf);
		Assert.StartsWith("Where are you going?!", Text("BriefText"));
		Do("trigger Pickup(Clone) Bike0");
		Assert.Equal("Evidence (1 / 3)", Text("ObjectiveText"));
		// Each trigger counts one pickup, and the third finishes the mission within three seconds.
		Do("trigger Pickup(Clone) Bike0", "trigger Pickup(Clone) Bike0", "wait 3");
		Assert.True(On(ST.MissionComplete));
	}

	[Fact]
	public void Job08_DriveToDestinationMission()
	{
		Mission(0, 1);
		Do("wait 1");
		Assert.Equal(new Vector3(-200, 0, 250), Obj("Destination(Clone)").transform.position);
		Assert.Equal("Destination (250m)", Text("ObjectiveText"));
		// Stopping 9 m short of the destination at (-200, 0, 250) still counts as arrival.
		Do("move Bike0 -200 0 241", "wait 3");
		Assert.True(On(ST.MissionComplete));
		// After a retry, moving away to z -150 fails the mission within four seconds.
		Do("wait 5", "tap RetryComplete", "wait 3", "move Bike0 -200 0 -150", "wait 4");
		Assert.True(On(ST.MissionFailed));
		Assert.Contains("You drove the wrong way!", Text("FailedMessage"));
	}

	[Fact]
	public void Job09_EscortMission()
	{
		Mission(0, 2);
		Do("wait 1");
		Assert.Equal("Escort (Near)", Text("ObjectiveText"));
		Do("key W", "wait 0.1", "unkey W");
		// The van's sweep sees a traffic car ahead and steers away from it, short of full lock while it is far
		GameObject Car = Object.Instantiate(TrafficLaneManager.Instance.TrafficPrefabs[0], Obj("AIVan(Clone)").transform.position + new Vector3(2, 0, 13), Quaternion.identity);
		Do("wait 0.25");
		Assert.InRange(Get<NavAgentTest>("AIVan(Clone)").RaycastHorizontalAdjustment, -0.9f, -0.1f);
		Object.Destroy(Car);
		MoveTo("Bike0", Obj("AIVan(Clone)").transform.position + Vector3.back * 60);
		// At 60 m behind, the escort reads Mid, while Job10's follow mission reads the same 60 m
		// as Far, so each mission uses its own distance bands.
		Assert.Equal("Escort (Mid)", Text("ObjectiveText"));
		Trail("AIVan(Clone)", 60);
		// Trailing at 60 m until the level ends must leave the van at its destination.
		Assert.True(Get<NavAgentTest>("AIVan(Clone)").HasReachedDestination);
		Do("wait 3");
		Assert.True(On(ST.MissionComplete));
		Do("wait 5", "tap RetryComplete", "wait 3", "key W", "wait 0.1", "unkey W");
		// 160 m behind is too far for the escort and fails it within four seconds.
		MoveTo("Bike0", Obj("AIVan(Clone)").transform.position + Vector3.back * 160);
		Do("wait 4");
		Assert.True(On(ST.MissionFailed));
	}

	[Fact]
	public void Job10_FollowNearMission()
	{
		Mission(0, 3);
		Do("wait 1", "key W", "wait 0.1", "unkey W");
		Assert.NotNull(Obj("AIVan(Clone)"));
		MoveTo("Bike0", Obj("AIVan(Clone)").transform.position + Vector3.back * 60);
		Assert.Equal("Suspect (Far)", Text("ObjectiveText"));
		Trail("AIVan(Clone)", 60);
		Do("wait 3");
		Assert.True(On(ST.MissionComplete));
	}

	[Fact]
	public void Job11_FollowFarMission()
	{
		Mission(0, 4);
		Do("wait 1");
		Assert.Equal("Spook meter (Good)", Text("SpookText"));
		Assert.Equal("[FFFF00]Keep your distance![-]\nNot too close, not too far.", Text("TutorialText"));
		Assert.True(Obj("Tutorial").activeSelf);
		MoveTo("Bike0", Obj("AIVan(Clone)").transform.position + Vector3.back * 20);
		// 20 m is too close for this mission: the cover is blown at once and the mission fails
		// within four seconds; 90 m completes it, and 200 m loses the target.
		Assert.Equal("Spook meter (Cover blown!)", Text("SpookText"));
		Do("wait 4");
		Assert.Contains("You spooked the suspect!", Text("FailedMessage"));
		Do("wait 5", "tap RetryFailed", "wait 3");
		Trail("AIVan(Clone)", 90);
		Do("wait 3");
		Assert.True(On(ST.MissionComplete));
		Do("wait 5", "tap RetryComplete", "wait 3");
		MoveTo("Bike0", Obj("AIVan(Clone)").transform.position + Vector3.back * 200);
		Assert.Equal("Spook meter (Target lost!)", Text("SpookText"));
	}

	[Fact]
	public void Job12_FollowAndDestroyMission()
	{
		Mission(0, 5);
		Do("wait 1", "hit AIBike(Clone) Bike0 45", "unhit AIBike(Clone) Bike0");
		NavAgentTest Ai = Get<NavAgentTest>("AIBike(Clone)");
		// Each hit deals 45: the first leaves no smoke, the second (90 in all) starts it, and the
		// third (135) crashes the bike and completes the mission.
		Assert.Equal(45f, Ai.DamageAmount);
		Assert.False(Ai.SmokeParticles.emission.enabled);
		Do("hit AIBike(Clone) Bike0 45", "unhit AIBike(Clone) Bike0");
		Assert.Contains("emission={enabled=True}", Shown("AIBikeSmoke"));
		Do("hit AIBike(Clone) Bike0 45");
		Assert.True(Ai.Crashed);
		Assert.Contains("AIBikeCrash", Shown());
		Do("wait 3");
		Assert.True(On(ST.MissionComplete));
	}

	[Fact]
	public void Job13_MissionComplete()
	{
		MissionManager Mm = MissionManager.Instance;
		// Three stars each on levels 6 and 12, plus the two this run earns, make the 8 that Job06
		// says the second page needs, so finishing unlocks it.
		Mm.SetStarRating(0, 6, 3);
		Mm.SetStarRating(0, 12, 3);
		Mission(0, 0);
		// Waiting 50 s before collecting earns two stars, not three, and brings up the tip about
		// collecting faster.
		Do("wait 50", "trigger Pickup(Clone) Bike0", "trigger Pickup(Clone) Bike0", "trigger Pickup(Clone) Bike0", "wait 0.5");
		// Half a second after the last pickup, time runs slowed, between 0.01 and 0.99.
		Assert.InRange(Time.timeScale, 0.01f, 0.99f);
		Do("wait 3");
		Assert.True(On(ST.MissionComplete));
		string S = Shown();
		Assert.Contains("CompleteMessage: [b]Tip:[/b] Collect the pickups [FFFF00][b]faster[/b][-]", S);
		Assert.Contains("seconds faster you would've earned an extra star!", S);
		Assert.Contains("popup: New levels unlocked!", S);
		var Page = ScreenManager.Instance.GeneratedModeData[0].LevelPages;
		// Two stars are lit at alpha 1 and the third stays dimmed at 0.2.
		Assert.Equal(1f, Page[0].LevelButtons[0].Star2.alpha);
		Assert.Equal(0.2f, Page[0].LevelButtons[0].Star3.alpha);
		Assert.False(Page[1].LockedOverlay.activeSelf);
		// The newly unlocked page 1 is saved as the page last viewed.
		Assert.Equal(1, SaveDataManager.Instance.PlayerModes[0].LastViewedPage);
		Do("tap PopupOk", "wait 5", "tap NextLevel");
		Assert.True(On(ST.Loading));
		// NextLevel starts loading mission 1, the next level after mission 0.
		Assert.Equal(1, Mm.ActiveMissionId);
		Restart();
		Assert.Equal(2, MissionManager.Instance.GetStarRating(0, 0));
		Assert.Equal(1, MissionManager.Instance.GetTotalPasses(0, 0));
	}

	[Fact]
	public void Job14_MissionFailed()
	{
		Mission(0, 1);
		for (int i = 0; i < 5; i++)
		{
			// The first round starts already in the mission; later rounds retry from the failed
			// screen.
			if (i > 0) Do("wait 5", "tap RetryFailed", "wait 3");
			Do("move Bike0 -200 0 -150", "wait 4");
			Assert.True(On(ST.MissionFailed));
		}
		Assert.Contains("You drove the wrong way!", Text("FailedMessage"));
		Assert.Equal(5, MissionManager.Instance.GetTotalFails(0, 1));
		// Five fails of the same mission bring up the offer to skip it.
		Assert.Contains("popup: Having Trouble? | If you're having trouble completing a mission you can skip it and play another level! | [PopupYes: Go to level selection] [PopupNo: No thanks]", Shown());
		// Declining the offer still lets Retry load the mission again.
		Do("tap PopupNo", "wait 5", "tap RetryFailed");
		Assert.True(On(ST.Loading));
	}

	[Fact]
	public void Job15_BikeSelect()
	{
		Do("tap Bikes");
		// Rookie is shown first and is free to play.
		Assert.Equal("Rookie [55FF00][City Blue][-]", Text("BikeName"));
		Assert.Equal("Play!", Text("BikePrice"));
		Do("tap BikeRight", "tap ConfirmBike");
		Assert.StartsWith("Cruiser", Text("BikeName"));
		// On a fresh save the Cruiser is locked behind 5 miles of driving.
		Assert.Contains("popup: Bike Locked! | Unlock by driving [FFFF00]5.0 more miles![-]", Shown());
		// From the Cruiser, the drag, the D key and two right taps are expected to land on Chief,
		// the bike the bike_5 purchase unlocks in Job16.
		Do("tap PopupOk", "drag BikeDrag -300 0", "release BikeDrag", "key D", "unkey D", "tap BikeRight", "tap BikeRight");
		Assert.StartsWith("Chief", Text("BikeName"));
		Assert.Equal("Locked!", Text("BikePrice"));
		Assert.Contains("Unlock by completing [FFFF00]Takedown 1[-] in [FFFF00]Patrol[-]!", Text("BikeBonus"));
		Do("tap ConfirmBike");
		Assert.Contains("popup: Purchase Failed!", Shown());
		Do("tap PopupOk", "tap CloseBikes");
		Assert.True(On(ST.LevelSelect));
		// Setting the 5 miles and restarting unlocks the Cruiser, so the controller can pick Bike1
		// in free ride.
		PlayerPrefs.SetFloat("DriveDistance", 5f);
		Restart();
		FreeRide(0);
		// A controller's d-pad browses the bikes and A picks the highlighted Select
		Do("tap HudBikes", "plug Xbox 360 Controller", "key JoystickButton13", "unkey JoystickButton13", "key JoystickButton0", "unkey JoystickButton0");
		Assert.True(On(ST.Ingame));
		Assert.True(Obj("Bike1").activeSelf);
		Assert.False(Obj("Bike0").activeSelf);
		Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID);
	}

	[Fact]
	public void Job16_PurchaseCompleted()
	{
		// Sku bike_5 is expected to unlock vehicle 5, Chief, open the bike select and turn ads
		// off; the unknown coins_99 gives the invalid popup.
		RaiseBilling("OnPurchaseCompleted", new GoogleIABReceipt { sku = "bike_5" });
		Assert.Contains("popup: Purchase Complete! | Thanks for your purchase! [FFFF00]Chief[-] is now unlocked!", Shown());
		Assert.True(On(ST.BikeSelect));
		Assert.False(AdMob_Manager.Instance.EnableAdMob);
		Do("tap PopupOk");
		RaiseBilling("OnPurchaseCompleted", new GoogleIABReceipt { sku = "coins_99" });
		Assert.Contains("popup: Invalid Purchase!", Shown());
		Restart();
		// The purchase, the unlock and the ads setting all survive the restart.
		Assert.True(SaveDataManager.Instance.PlayerVehicleData[5].WasVehiclePurchased);
		Assert.True(SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything);
		Assert.True(VehicleManager.Instance.Vehicles[5].IsUnlocked);
		Assert.False(AdMob_Manager.Instance.EnableAdMob);
	}

	[Fact]
	public void Job17_PauseAndBack()
	{
		FreeRide(0);
		Do("tap PauseButton");
		Assert.True(On(ST.Pause));
		// Pausing stops time completely and mutes the sounds; Resume restores both.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("sounds (muted)", Shown());
		Do("tap Resume");
		Assert.True(On(ST.Ingame));
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("(muted)", Shown());
		Do("key Escape", "unkey Escape");
		Assert.True(On(ST.Pause));
		Do("tap QuitLevel");
		Assert.True(On(ST.LevelSelect));
		// Quitting clears all traffic, hides the bike and puts time back to 1.
		Assert.Equal(0, TrafficLaneManager.Instance.TotalAIVehicles);
		Assert.False(Obj("Bike0").activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Do("key Escape", "unkey Escape");
		// Escape on the level select opens the back screen on top of it and stops time; a second
		// Escape closes it and restores time.
		Assert.True(On(ST.Backscreen) && On(ST.LevelSelect));
		Assert.Equal(0f, Time.timeScale);
		Do("key Escape", "unkey Escape");
		Assert.False(On(ST.Backscreen));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Job18_CameraAngles()
	{
		FreeRide(0);
		// Four views cycle: 1st Person, Far, Cinematic Chase, then back to 3rd Person through the
		// controller's button, so the next press stores angle 1, which the restart keeps.
		Do("tap CameraButton");
		Assert.Equal("1st Person Camera", Text("MessageText"));
		Do("tap CameraButton");
		Assert.Equal("Far Camera", Text("MessageText"));
		Do("tap CameraButton");
		Assert.Equal("Cinematic Chase Camera", Text("MessageText"));
		Do("plug Xbox Controller", "key JoystickButton3", "unkey JoystickButton3");
		Assert.Equal("3rd Person Camera", Text("MessageText"));
		Do("key JoystickButton3", "unkey JoystickButton3");
		Assert.Equal(1, CameraManager.Instance.CameraAngle);
		// The camera entering the water volume turns on the underwater overlay, and leaving it
		// turns it off.
		Do("trigger MainCamera Water0");
		Assert.Contains("underwater overlay", Shown());
		Do("untrigger MainCamera Water0");
		Assert.DoesNotContain("underwater overlay", Shown());
		Restart();
		Assert.Equal(1, CameraManager.Instance.CameraAngle);
	}

	[Fact]
	public void Job19_Sirens()
	{
		FreeRide(0);
		// The siren cycles None, Stinger, Wail, Yelp, None, and the controller button advances it
		// like a tap; only the current siren's sound plays.
		Do("tap SirenButton", "wait 0.1");
		Assert.Equal("Stinger", Text("SirenLabel"));
		Assert.Contains("Bike0Stinger", Shown());
		Assert.True(Get<LensFlare>("Bike0RedLight").enabled);
		Do("tap SirenButton");
		Assert.Equal("Wail", Text("SirenLabel"));
		Do("plug Xbox Controller", "key JoystickButton1", "unkey JoystickButton1");
		Assert.Equal("Yelp", Text("SirenLabel"));
		string S = Shown();
		Assert.Contains("Bike0Yelp", S);
		Assert.DoesNotContain("Bike0Wail", S);
		Do("tap SirenButton");
		Assert.Equal("None", Text("SirenLabel"));
		Assert.DoesNotContain("Bike0Yelp", Shown());
		Do("wait 1");
		// One second after the siren is set to None, both light flares are off.
		Assert.False(Get<LensFlare>("Bike0RedLight").enabled || Get<LensFlare>("Bike0BlueLight").enabled);
	}

	[Fact]
	public void Job20_SoundSettings()
	{
		Do("tap Sound");
		// Muting drops MasterVolume to -80, which the restart keeps; a second tap brings it back
		// to 0.
		Assert.Equal(-80f, Mixer("MasterVolume"));
		Restart();
		Assert.Equal(-80f, Mixer("MasterVolume"));
		Do("tap Sound");
		Assert.Equal(0f, Mixer("MasterVolume"));
		Do("tap Bikes", "wait 4");
		Assert.Contains("sounds: ShopMusic", Shown());
		Do("tap CloseBikes", "wait 4");
		Assert.Contains("sounds: MenuMusic", Shown());
		// ModeBack leaves the level select that CloseBikes opens (see Job15), so Mission's first
		// tap on Play can find its button.
		Do("tap ModeBack");
		Mission(0, 0);
		Do("trigger Pickup(Clone) Bike0", "trigger Pickup(Clone) Bike0", "trigger Pickup(Clone) Bike0", "wait 0.5");
		Assert.InRange(Time.timeScale, 0.01f, 0.95f);
		// During the slowed finish, MasterPitch follows the time scale to within 0.05.
		Assert.InRange(Mixer("MasterPitch"), Time.timeScale, Time.timeScale + 0.05f);
	}
}
