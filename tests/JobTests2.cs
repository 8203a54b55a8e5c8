/*
 * End-to-end checks of game features driven through the GameTest harness. Each test steers the
 * running game with Do command strings such as tap, key, wait, trigger and plug. It then reads the
 * UI dump from Shown, named objects through Obj and Get, and manager singletons. Log captures
 * console output around an action, so toasts, analytics lines and opened links can be asserted.
 * Tests that call Restart check what survives a relaunch. Others set manager fields directly, such
 * as play time or drive distance, to reach a state without playing up to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRIDAVEX;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;
using ST = ScreenManager.ScreenType;

public class JobTests2 : GameTest
{
	/// <summary>
	/// Store page prefix: tests append a game suffix to it, so each expected banner image or opened
	/// link differs from another only in that suffix.
	/// </summary>
	const string Store = "https://play.google.com/store/apps/details?id=com.example.";

	static bool On(ST Type) { return ScreenManager.Instance.IsScreenActive(Type); }

	/// <summary>What the game prints (logs, analytics, toasts, opened links) while A runs.</summary>
	protected static string Log(Action A)
	{
		// Console.Out is swapped and put back in finally, so an exception thrown inside A still
		// leaves later output going to the real console.
		TextWriter Original = Console.Out;
		StringWriter Output = new StringWriter();
		Console.SetOut(Output);
		try { A(); }
		finally { Console.SetOut(Original); }
		return Output.ToString();
	}

	[Fact]
	public void Job21_Language()
	{
		Do("tap Language", "tap LanguagePopup");
		Assert.Equal(new[] { "English", "Deutsch", "Español", "Français" }, Get<UIPopupList>("LanguagePopup").items);
		Do("tap Deutsch");
		Assert.Equal("Deutsch", Localization.language);
		// The language choice must outlive Restart: the popup reopened in the new session still
		// has Deutsch as its value.
		Restart();
		Do("tap Language");
		Assert.Equal("Deutsch", Get<UIPopupList>("LanguagePopup").value);
	}

	[Fact]
	public void Job22_Messages()
	{
		// One press and release of H is enough to bring up the keyboard popup, whose dump line
		// ends with a single Ok button.
		Do("key H", "unkey H");
		string S = Shown();
		Assert.Contains("popup: Keyboard Controller Detected | ", S);
		Assert.Contains("| [PopupOk: Ok]" + Environment.NewLine, S);
		Do("tap PopupOk");
		Assert.DoesNotContain("popup:", Shown());
		// A Yes callback that opens the next popup leaves it shown
		MessagePopupManager.Instance.ShowMessage("First", "One", () => MessagePopupManager.Instance.ShowMessage("Second", "Two"), (MessagePopupManager.CallbackFunction)null);
		Do("tap PopupYes");
		Assert.Contains("popup: Second | Two", Shown());
		Do("tap PopupOk");

		// Two bikes unlocked at once: their in-game messages show one after the other
		FreeRide(0);
		// Total 5 and session 2 cross two unlock thresholds at once, so two messages queue:
		// Cruiser shows by 0.5 s, Interceptor by 6.5 s, and nothing is left by 13 s.
		VehicleManager.Instance.TotalDriveDistance = 5;
		VehicleManager.Instance.TotalDriveDistanceSession = 2;
		Do("wait 0.5");
		Assert.Contains("MessageText: New bike unlocked! / Cruiser", Shown());
		Do("wait 6");
		Assert.Contains("MessageText: New bike unlocked! / Interceptor", Shown());
		Do("wait 6.5");
		Assert.DoesNotContain("MessageText", Shown());

		// Play time set to 480 s brings a Yes/No popup within 0.1 s; Yes leaves free ride for
		// mission select and closes the popup.
		SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime = 480;
		Do("wait 0.1");
		Assert.Contains("| [PopupYes: Yes show missions!] [PopupNo: No, stay in freeroam]", Shown());
		Do("tap PopupYes");
		Assert.True(On(ST.MissionSelect));
		Assert.DoesNotContain("popup:", Shown());
	}

	[Fact]
	public void Job23_Controllers()
	{
		// Button 11 moves the menu highlight from Play to Bikes: the highlighted sprite takes the
		// brown tint while the others stay white; button 0 then confirms it.
		string L = Log(() => Do("plug Xbox 360 Controller", "key JoystickButton11", "unkey JoystickButton11"));
		Assert.Contains("Toast: Now using xbox 360 controller for game input!", L);
		Assert.True(Obj("BikePadInfo").activeSelf);
		Assert.False(Obj("PauseButton").activeSelf);
		Assert.Equal(new Color(0.53f, 0.25f, 0f, 0.59f), Get<UISprite>("Bikes").color);
		Assert.Equal(Color.white, Get<UISprite>("Play").color);
		Do("key JoystickButton0", "unkey JoystickButton0");
		Assert.True(On(ST.BikeSelect));
		// In a level A and the d-pad ride the bike and press none of the HUD's buttons
		Do("key JoystickButton6", "unkey JoystickButton6", "tap FreeRide0", "wait 3", "tap ChooseJoystick", "trigger Bike0Sensor Street0",
			"key JoystickButton0", "key JoystickButton13", "wait 1", "unkey JoystickButton13", "unkey JoystickButton0");
		// Holding button 0 with button 13 for a second turns the bike at least 10 degrees off zero
		// yaw, yet pause, camera angle and siren stay untouched.
		Assert.True(On(ST.Ingame) && !On(ST.Pause));
		Assert.InRange(Obj("Bike0").transform.eulerAngles.y, 10f, 350f);
		Assert.Equal(0, CameraManager.Instance.CameraAngle);
		Assert.False(Get<SirenHandler>("Bike0").SirenActive);

		// Unplugging falls back to touch: the controller hint hides and the pause button comes
		// back.
		L = Log(() => Do("unplug"));
		Assert.Contains("Toast: Controller disconnected! Now using touch for game input!", L);
		Assert.False(Obj("BikePadInfo").activeSelf);
		Assert.True(Obj("PauseButton").activeSelf);

		Do("plug Keyboard");
		Assert.Contains("popup: Keyboard Controller Detected", Shown());
		Do("unplug", "tap PopupOk");
		// With the TV build flag set and nothing plugged, a no-input popup shows within 0.1 s;
		// after Ok it does not show again within 0.5 s.
		GameManager.Instance.IsAndroidTVBuild = true;
		Do("wait 0.1");
		Assert.Contains("popup: No Input Device Connected!", Shown());
		Do("tap PopupOk", "wait 0.5");
		Assert.DoesNotContain("popup:", Shown());
	}

	[Fact]
	public void Job24_Water()
	{
		FreeRide(0);
		// In free ride, touching water reloads the level and puts the bike back within 0.1 of the
		// free-ride spawn.
		Do("move Bike0 300 0 300", "trigger Bike0 Water0");
		Assert.True(On(ST.Loading));
		Do("wait 3");
		Assert.True(On(ST.Ingame));
		Assert.True(Vector3.Distance(MainScene.FreeSpawn, Obj("Bike0").transform.position) < 0.1f);

		// In a mission, the same water contact fails the mission with the destroyed-bike message
		// instead of respawning.
		Do("tap PauseButton", "tap QuitLevel", "tap Missions0", "wait 0.2", "tap Mission0_0", "wait 3", "trigger Bike0 Water0", "wait 0.5");
		Assert.True(On(ST.MissionFailed));
		Assert.Contains("You destroyed your bike!", Text("FailedMessage"));
	}

	[Fact]
	public void Job25_Crash()
	{
		FreeRide(0);
		// Riding into the bollard after 3 s of throttle unparents the rider. The rider's hit then
		// plays the crash and pain sounds, and 2.1 s later the level reloads with the rider back
		// on the bike.
		Do("key W", "wait 3", "trigger Bike0Sensor Bollard0", "unkey W");
		Assert.Null(Obj("Bike0Rider").transform.parent);
		Do("hit Bike0Rider Bollard0 3");
		string S = Shown();
		Assert.Contains("Bike0Crash", S);
		Assert.Contains("Bike0Pain", S);
		Do("wait 2.1");
		Assert.True(On(ST.Loading));
		Do("wait 3");
		Assert.True(On(ST.Ingame));
		Assert.Equal(Obj("Bike0").transform, Obj("Bike0Rider").transform.parent);
	}

	[Fact]
	public void Job26_Fuel()
	{
		FuelManager Fuel = FuelManager.Instance;
		// Max and min both at 0.05 pin the starting fuel, so fuel is 0.05 minus miles driven.
		// After 2 s it lies between 0.001 and 0.049 and matches that difference to 4 decimals.
		Fuel.MaxFuel = Fuel.MinFuel = 0.05f;
		FreeRide(0);
		Do("key W", "wait 2");
		Assert.InRange(Fuel.Fuel, 0.001f, 0.049f);
		Assert.Equal(0.05f - VehicleManager.Instance.TotalDriveDistance, Fuel.Fuel, 4);
		Do("wait 6");
		// Running dry stops time (timeScale 0) behind a Refuel popup. Ok refills to 0.05, counts
		// one refuel and resumes at timeScale 1.
		Assert.Contains("popup: Out of fuel! | Your bike has run out of fuel!", Shown());
		Assert.Contains("[PopupOk: Refuel]", Shown());
		Assert.Equal(0f, Time.timeScale);
		Do("unkey W", "tap PopupOk");
		Assert.Equal(0.05f, Fuel.Fuel);
		Assert.Equal(1, GameManager.Instance.AnalyticsTotalRefuels);
		Assert.Equal(1f, Time.timeScale);
		// Reversing drains fuel like riding forward
		Do("key S", "wait 4");
		// S reverses; fuel read after 4 s must still drop over the next 3 s.
		float Reversing = Fuel.Fuel;
		Do("wait 3");
		Assert.True(Fuel.Fuel < Reversing);
	}

	[Fact]
	public void Job27_PlayTimePrompts()
	{
		FreeRide(0);
		// There is no prompt by 470 s of riding, and the challenge prompt is up by 482 s.
		// Declining keeps the game running, the bikes prompt follows within 240 s more, and after
		// declining it nothing comes in the next 30 s.
		Do("wait 470");
		Assert.DoesNotContain("popup:", Shown());
		Do("wait 12");
		Assert.Contains("popup: Ready for a challenge?", Shown());
		Do("tap PopupNo");
		Assert.False(GameManager.Instance.IsPaused);
		Do("wait 240");
		Assert.Contains("popup: There's more bikes to try!", Shown());
		Do("tap PopupNo", "wait 30");
		Assert.DoesNotContain("popup:", Shown());
		Assert.True(On(ST.Ingame));
	}

	[Fact]
	public void Job28_DebugLog()
	{
		// Index 0 is unused, so each digit 1 to 4 of the sequence picks its corner directly;
		// clicking the corners in that order turns the logger on.
		string[] Corner = { "", "800 650", "1100 650", "800 450", "1100 450" };
		foreach (char C in "1234223432344234") Do("click " + Corner[C - '0']);
		Do("wait 0.05");
		Assert.Contains("gui: Logger active. Click for detailed information.", Shown());
		// The scene's logger loaded a second time destroys itself and leaves the log to the first
		new GameObject("DebugLogger").AddComponent<DebugLogger>();
		Do("gui Clear", "wait 0.05");
		for (int i = 0; i < 6; i++) Do("hit Bollard0 Crate0 1");
		string S = Shown();
		// Splitting into 11 pieces means the tag occurs 10 times in the dump after six hits, and
		// repeats beyond that are collapsed into the x 5 clamp line.
		Assert.Equal(11, S.Split("Log Crate0]").Length);
		Assert.Contains("Repeated message clamped! x 5", S);
		int Drawn = GUI.Drawn.Count;
		// Clicking a log line draws exactly two more GUI elements than before.
		Do("gui ** Log Crate0", "wait 0.05");
		Assert.Equal(Drawn + 2, GUI.Drawn.Count);
		Do("gui Clear", "wait 0.05");
		Assert.DoesNotContain("Log Crate0", Shown());
		// Move shifts the window: its Close button goes from y 60 to y 348, with x unchanged at
		// 1170.
		Assert.Contains("[Close] at (1170, 60)", Shown());
		Do("gui Move", "wait 0.05");
		Assert.Contains("[Close] at (1170, 348)", Shown());
		Do("gui Close", "wait 0.05");
		Assert.Empty(GUI.Drawn);
	}

	[Fact]
	public void Job29_StorePrices()
	{
		// The billing item table is a private static field, so reflection reaches it to seed a
		// price for bike_5 before the item-data-ready event is raised.
		var Items = (Dictionary<string, GoogleIABItem>)typeof(GoogleIAB).GetField("Items", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Items["bike_5"] = new GoogleIABItem { sku = "bike_5", title = "Chief", description = "Gold Chief bike", formattedPrice = "€1,99" };
		RaiseBilling("OnItemDataReady");
		Do("tap Bikes");
		// Five right taps from the first bike reach index 5, whose price shows both on its own
		// label and on the shared price label.
		for (int i = 0; i < 5; i++) Do("tap BikeRight");
		string S = Shown();
		Assert.Contains("Bike5Price: Buy now: €1,99", S);
		Assert.Contains("BikePrice: €1,99", S);
	}

	[Fact]
	public void Job30_CrossPromotionBanners()
	{
		// Each banner shows the image of one store page and tapping it opens that page. The tap
		// also logs an IAS click line naming the source and the target package.
		Assert.Contains("MenuBanner0: image " + Store + "racer", Shown());
		Assert.True(Obj("MenuBanner0Stars").activeSelf);
		string L = Log(() => Do("tap MenuBanner1"));
		Assert.Equal(Store + "puzzle", Application.LastOpenedURL);
		Assert.Contains("IAS Clicks | com.example.motorbike (main) | com.example.puzzle", L);
		// Escape opens the back screen, whose banners point at other games than the menu's.
		Do("key Escape", "unkey Escape");
		Assert.Contains("BackBanner1: image " + Store + "farm", Shown());
		Do("tap BackBanner0");
		Assert.Equal(Store + "flight", Application.LastOpenedURL);
	}

	[Fact]
	public void Job31_AdBannerPlacement()
	{
		FreeRide(0);
		Do("tap PauseButton", "wait 0.1");
		AdMob_Manager Ad = AdMob_Manager.Instance;
		// Pausing a free ride shows a medium rectangle banner at 170, 55 over a 600 by 500
		// placeholder. A popup hides the banner, and closing the popup shows it again.
		Assert.Equal(AdSize.MediumRectangle, Ad.BannerSize);
		Assert.True(Ad.BannerShown);
		Assert.Equal(600, Get<UISprite>("SquareAd").width);
		Assert.Equal(500, Get<UISprite>("SquareAd").height);
		Assert.Equal(170, Ad.BannerX);
		Assert.Equal(55, Ad.BannerY);
		Do("key H", "unkey H");
		Assert.False(Ad.BannerShown);
		Do("tap PopupOk");
		Assert.True(Ad.BannerShown);

		// Once a purchase is saved and the game restarted, the pause screen shows no banner at
		// all.
		SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		Restart();
		Do("tap Play", "tap FreeRide0", "wait 3", "tap PauseButton", "wait 0.1");
		Assert.False(AdMob_Manager.Instance.BannerShown);
	}

	[Fact]
	public void Job32_PhysicalProps()
	{
		// The prop's renderer is off before a ride; in free ride it shows, frozen on every axis.
		Do("wait 0.5");
		Assert.False(Get<MeshRenderer>("Prop0_0").enabled);
		FreeRide(0);
		Rigidbody Body = Get<Rigidbody>("Prop0_0");
		Assert.True(Get<MeshRenderer>("Prop0_0").enabled);
		Assert.Equal(RigidbodyConstraints.FreezeAll, Body.constraints);
		// A hit of force 5 from the bike releases every constraint and turns gravity on.
		Do("hit Bike0 Prop0_0 5");
		Assert.Equal(RigidbodyConstraints.None, Body.constraints);
		Assert.True(Body.useGravity);
		// A prop moved far off at z 500 loses its collider and turns kinematic.
		Do("move Prop0_0 5 0.5 -140", "move Prop0_1 0 0.5 500");
		Assert.False(Get<Collider>("Prop0_1").enabled);
		Assert.True(Get<Rigidbody>("Prop0_1").isKinematic);
		Do("tap PauseButton", "tap QuitLevel");
		Assert.False(Get<MeshRenderer>("Prop0_0").enabled);
		// Quitting hides the prop again, and a new ride puts it back at its start (-10, 0.5,
		// -150), frozen, though it had been moved.
		Do("tap FreeRide0", "wait 3");
		Assert.Equal(new Vector3(-10, 0.5f, -150), Body.transform.position);
		Assert.Equal(RigidbodyConstraints.FreezeAll, Body.constraints);
	}

	[Fact]
	public void Job33_KeyBoosts()
	{
		// E gives the crate an upward speed of 6. Holding N speeds the rocket to 9–11 along z
		// after 1 s and to 50–51 overall after 7 s.
		Do("wait 0.5", "key E", "unkey E");
		Assert.Equal(6f, Get<Rigidbody>("Crate0").velocity.y, 3);
		Rigidbody Rocket = Get<Rigidbody>("Rocket0");
		Do("key N", "wait 1");
		Assert.InRange(Rocket.velocity.z, 9f, 11f);
		Do("wait 6");
		Assert.InRange(Rocket.velocity.magnitude, 50f, 51f);
	}

	[Fact]
	public void Job34_CarVehicle()
	{
		while (Obj("ParkedCar") == null) Do("wait 0.01");
		// Velocity and damage set on the parked car are cleared within 0.5 s, and it rests rolled
		// 170 and pitched 10 degrees.
		Get<Rigidbody>("ParkedCar").velocity = Vector3.one;
		Get<VehicleDamage>("ParkedCar").damage = 40;
		Do("wait 0.5");
		VehicleHandler Car = Get<VehicleHandler>("ParkedCar");
		Assert.Equal(Vector3.zero, Car.SelfRigidbody.velocity);
		Assert.Equal(0f, Car.SelfVehicleDamage.damage);
		Assert.Equal(170f, Car.GetRollDegrees(), 2);
		Assert.Equal(10f, Car.GetPitchDegrees(), 2);

		Vector3 At = Car.transform.position;
		// Flipping keeps the position, zeroes roll and pitch and leaves yaw at 200.
		Car.FlipVehicle();
		Assert.Equal(At, Car.transform.position);
		Assert.Equal(200f, Car.transform.eulerAngles.y, 2);
		Assert.Equal(0f, Car.GetRollDegrees(), 2);
		Assert.Equal(0f, Car.GetPitchDegrees(), 2);

		// A forward speed of 12 reads back as 12. Pitch and roll are signed, so Euler (-20, 0,
		// -30) reads as pitch -20 and roll -30 rather than 340 and 330.
		Car.SelfRigidbody.velocity = Car.transform.forward * 12;
		Do("wait 0.1");
		Assert.Equal(12f, Car.GetSpeed(), 2);
		Car.transform.rotation = Quaternion.Euler(-20, 0, -30);
		Assert.Equal(-20f, Car.GetPitchDegrees(), 2);
		Assert.Equal(-30f, Car.GetRollDegrees(), 2);
		// The parked car in the water leaves the player's ride alone
		FreeRide(0);
		Do("trigger ParkedCar Water0");
		Assert.True(On(ST.Ingame));
	}

	[Fact]
	public void Job35_EditorTools()
	{
		Do("wait 0.5");
		UnfreezeManager Props = Get<UnfreezeManager>("Props0");
		// The list is emptied first, so finding 3 entries afterwards shows PopulateList rebuilt it
		// from the scene.
		Props.UnfreezeRigidbodies = new UnfreezeOnCollision[0];
		string L = Log(() => Do("move FreeSpawn0 0 3 -200", "menu Props0 PopulateList", "menu Cleaner0 Remove Components", "menu GameManager Align Active Spawn Zones With Ground",
			"menu MissionManager Fix Collectable Ground Alignment (Map 0)", "menu MissionManager Fix Collectable Ground Alignment (Map 1)"));
		Assert.DoesNotContain("no such menu entry", L);
		Assert.Equal(3, Props.UnfreezeRigidbodies.Length);
		Assert.Contains("Child components removed!", L);
		Assert.Empty(Obj("Cleaner0").GetComponentsInChildren<Collider>(true));
		Assert.Empty(Obj("Cleaner0").GetComponentsInChildren<MeshRenderer>(true));
		// Remove Components strips colliders and renderers from all children, inactive ones
		// included, but keeps its own component.
		Assert.NotNull(Obj("Cleaner0").GetComponent<RemoveAllComponentsFromChildren>());
		// A spawn above the street and the pickups are put onto it (its top at y 0.05)
		Assert.Equal(0.05f, Obj("FreeSpawn0").transform.position.y, 4);
		// The pickup is put 1.5 above that street top: 0.05 + 1.5 = 1.55.
		Assert.Equal(1.55f, MissionManager.Instance.GetMissionData(0, 0).ItemSpawnLocations[0].y, 4);
	}

	[Fact]
	public void Job36_CameraLayersAndEffects()
	{
		Camera Cam = Get<Camera>("MainCamera");
		// Props are culled beyond 150 and traffic beyond 400.
		Assert.Equal(150f, Cam.layerCullDistances[LayerMask.NameToLayer("Props")]);
		Assert.Equal(400f, Cam.layerCullDistances[LayerMask.NameToLayer("Traffic")]);
		// The effect material is a non-public property of the image effect base, read through
		// reflection; its 50 degree angle is stored in radians.
		Material Vortex = (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<Vortex>("MainCamera"));
		Assert.Equal(50f * Mathf.Deg2Rad, Vortex.GetFloat("_Angle"), 4);
		Assert.Equal(new Vector4(0.5f, 0.5f, 0.4f, 0.4f), Vortex.GetVector("_CenterRadius"));

		Do("wait 0.5");
		GroundMaterialManager Ground = Get<GroundMaterialManager>("GroundMaterials");
		// Lookup by physic material returns the matching entry, and null for a material that is
		// not listed.
		Assert.Same(Ground.groundMaterials[0], Ground.GetGroundMaterial(Ground.groundMaterials[0].physicMaterial));
		Assert.Null(Ground.GetGroundMaterial(new PhysicMaterial()));
		// A hit on the crate writes the crate's name as a line of its own.
		Assert.Contains("Crate0" + Environment.NewLine, Log(() => Do("hit Bollard0 Crate0 2")));
	}

	[Fact]
	public void Job37_Analytics()
	{
		FreeRide(0);
		Do("key W", "wait 5", "unkey W");
		// Session miles, taken as text, must appear in the exit analytics line logged by Restart;
		// refuels and interstitial impressions are 0 since neither happened.
		string Miles = VehicleManager.Instance.TotalDriveDistanceSession.ToString();
		Assert.NotEqual("0", Miles);
		string L = Log(Restart);
		Assert.Contains("Analytics: Session Exit Stats | 0 Refuels | 0 Interstitial Impressions", L);
		Assert.Contains("Analytics: Session Exit Stats | 0 Refuels | " + Miles + " Miles Driven (Session)", L);
		Assert.Contains("Analytics: Bike Select First Visit | Launched App", L);
	}

	[Fact]
	public void Job38_Links()
	{
		// More Games opens the developer page and Rate opens the game's own page, as the dump's
		// last-opened line shows.
		Do("tap MoreGames");
		Assert.Contains("last opened: https://play.google.com/store/apps/developer?id=Example+Developer", Shown());
		Do("tap Rate");
		Assert.Contains("last opened: " + Store + "motorbike", Shown());
	}

	[Fact]
	public void Job39_TitlesAndTips()
	{
		HashSet<string> Titles = new HashSet<string>();
		// Twenty visits to the mode screen must give 2 to 4 different titles, each the same
		// heading followed by a tip, so the tip varies between visits.
		for (int i = 0; i < 20; i++)
		{
			Do("tap Play");
			Titles.Add(Text("ModeTitle"));
			Do("tap ModeBack");
		}
		Assert.InRange(Titles.Count, 2, 4);
		Assert.All(Titles, T => Assert.StartsWith("[FFEE00][b]Tap[/b] a mode to play![-]\n[sup]Tip: ", T));
		// The mission title names its mode: mode 0 shows Patrol and mode 1 Pursuit.
		Do("tap Play", "tap Missions0");
		Assert.Contains("[b]Patrol[/b] mission", Text("MissionTitle"));
		Do("tap MissionBack", "tap Missions1");
		Assert.Contains("[b]Pursuit[/b] mission", Text("MissionTitle"));
	}
}
