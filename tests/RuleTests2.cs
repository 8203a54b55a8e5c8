/*
 * Rule tests for input, messages and riding, built on the RuleTest helpers. Input tests plug
 * controllers by name and check which mapping column they read and which input wins on the axes.
 * Message tests check the in-game message queue, popup callbacks and the debug log. Ride tests
 * cover the saved camera angle, sirens, fuel, skid marks, bike dragging, traffic and crash
 * thresholds by ground tag.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using BMT = InputManager.ButtonMapType;

public class InputRuleTests : RuleTest
{
	static InputManager Im { get { return InputManager.Instance; } }

	[Theory]
	[InlineData("Xbox 360 Controller", BMT.Xbox, false, true, "JoystickButton1")]
	[InlineData("NVIDIA Controller v01.03", BMT.Xbox, false, true, "JoystickButton1")]
	[InlineData("NVIDIA Shield Remote", BMT.Xbox, false, false, "JoystickButton1")]
	[InlineData("Madcatz GamePad", BMT.Xbox, false, false, "JoystickButton1")]
	[InlineData("Sony PLAYSTATION(R)3 Controller", BMT.Sony, true, false, "JoystickButton9")]
	[InlineData("MotioninJoy Virtual Game Controller", BMT.Sony, true, false, "JoystickButton9")]
	[InlineData("PlayStation 4 Controller", BMT.Sony, false, false, "JoystickButton8")]
	[InlineData("Amazon Fire Game Controller", BMT.Amazon, false, false, "JoystickButton14")]
	[InlineData("Keyboard", BMT.Default, false, false, "JoystickButton1,Q")]
	[InlineData("Generic USB Joystick", BMT.Default, false, false, "JoystickButton1,Q")]
	public void ControllersAreTypedByNameAndReadTheirColumn(string Name, BMT Type, bool DS3, bool Flipped, string Keys)
	{
		// Each column of the btn_right row gets its own key, so the returned names show which
		// column a controller reads. Before any plug only Q is returned; the default type returns
		// its joystick key before Q.
		ButtonMapping Row = Im.ButtonMap.First(B => B.RefName == "btn_right");
		Row.SonyKeyName = new[] { KeyCode.JoystickButton8 };
		Row.Sony_DS3KeyName = new[] { KeyCode.JoystickButton9 };
		Row.AmazonKeyName = new[] { KeyCode.JoystickButton14 };
		Assert.Equal("Q", string.Join(",", Im.GetButtonKeyNames("btn_right")));
		// The name decides the type, the DS3 flag and flipped triggers; the DS3 variant reads its
		// own column, button 9 instead of 8.
		Do("plug " + Name);
		Assert.Equal(Type, Im.MainController.Type);
		Assert.Equal(DS3, Im.MainController.IsDS3);
		Assert.Equal(Flipped, Im.MainController.IsTriggersFlipped);
		Assert.Equal(Keys, string.Join(",", Im.GetButtonKeyNames("btn_right")));
		// An unknown button name gives null rather than an empty list.
		Assert.Null(Im.GetButtonKeyNames("btn_none"));
	}

	[Fact]
	public void ControllerButtonsActOnlyInControllerModeAndOnTheirColumn()
	{
		FreeRide(0);
		// With a controller plugged, keyboard Q does nothing and button 1 selects the Stinger
		// siren. Once the keyboard is plugged and its popup closed, Q selects Wail and C sets
		// camera angle 1. After unplugging, Q is ignored and the touch controls return.
		Do("plug Xbox 360 Controller", "key Q", "unkey Q");
		Assert.Equal(VehicleManager.SirenTypes.None, VehicleManager.Instance.GetActiveVehicle().ActiveSirenType);
		Do("key JoystickButton1", "wait 0.3", "unkey JoystickButton1");
		Assert.Equal("Stinger", Text("SirenLabel"));
		Do("plug Keyboard");
		Assert.Contains("popup: Keyboard Controller Detected", Shown());
		Do("tap PopupOk", "key Q", "unkey Q", "key C", "unkey C");
		Assert.Equal("Wail", Text("SirenLabel"));
		Assert.Equal(1, CameraManager.Instance.CameraAngle);
		Do("unplug", "key Q", "unkey Q");
		Assert.Equal("Wail", Text("SirenLabel"));
		Assert.True(Obj("Accelerate").activeSelf);
	}

	[Fact]
	public void MenuNavigationAndConfirmActOncePerPress()
	{
		// Highlight is found by the red channel of its tint. Holding button 11 for 0.3 s moves it
		// one step only, and a second press moves on to Sound. The stick moves it back to Bikes
		// and centring both axes leaves it on Sound. A held confirm turns sound off once.
		Func<string, bool> Lit = N => Get<UISprite>(N).color.r == 0.53f;
		Do("plug Xbox 360 Controller");
		Assert.True(Lit("Play"));
		Do("key JoystickButton11", "wait 0.3");
		Assert.True(Lit("Bikes"));
		Do("unkey JoystickButton11", "key JoystickButton11", "unkey JoystickButton11");
		Assert.True(Lit("Sound") && !Lit("Bikes"));
		Do("axis Joy_LeftStickY -1", "axis Joy_LeftStickX 1");
		Assert.True(Lit("Bikes"));
		Do("axis Joy_LeftStickY 0", "axis Joy_LeftStickX 0");
		Assert.True(Lit("Sound"));
		Do("key JoystickButton0", "wait 0.3", "unkey JoystickButton0");
		Assert.False(SaveDataManager.Instance.PlayerSettings.SoundEnabled);
	}

	[Theory]
	[InlineData("key D", 1f, 0f)]
	[InlineData("press SteerLeft;key D", -1f, 0f)]
	[InlineData("axis Horizontal 0.5;key D", 1.5f, 0f)]
	[InlineData("key W;key S", 0f, 0f)]
	[InlineData("press Brake;key W", 0f, -1f)]
	[InlineData("plug Xbox 360 Controller;axis Joy_RightTrigger 0.8;axis Joy_LeftTrigger 0.3", 0f, 0.5f)]
	public void TouchAxesOverrideKeysAndControllers(string Inputs, float Turn, float Accel)
	{
		// Inputs split on semicolons run as separate commands. Touch steering overrides D, -1
		// against 1. The axis adds to D, 0.5 + 1 = 1.5, and W and S cancel. Brake gives -1 over W,
		// and triggers give right minus left, 0.8 − 0.3 = 0.5.
		FreeRide(0);
		Do(Inputs.Split(';'));
		Assert.Equal(Turn, Im.GetHorizontalTurn(), 3);
		Assert.Equal(Accel, Im.GetAcceleration(), 3);
	}
}

public class MessageRuleTests : RuleTest
{
	[Fact]
	public void IngameMessagesQueueWithoutRepeatsAndForceShowCutsIn()
	{
		FreeRide(0);
		// A shows first and the duplicate B is queued once. D, forced, replaces A at once. B and
		// then C follow at 1.3 s steps, and C fades to alpha 0 while its text stays.
		IngameMessageManager M = IngameMessageManager.Instance;
		M.ShowMessage("A", 1, 0.2f);
		M.ShowMessage("B", 1, 0.2f);
		M.ShowMessage("B", 1, 0.2f);
		M.ShowMessage("C", 1, 0.2f);
		Assert.Equal("A", Text("MessageText"));
		M.ShowMessage("D", 1, 0.2f, true);
		Assert.Equal("D", Text("MessageText"));
		Do("wait 1.3");
		Assert.Equal("B", Text("MessageText"));
		Do("wait 1.3");
		Assert.Equal("C", Text("MessageText"));
		Do("wait 0.6");
		Assert.Equal(1f, Get<UIPanel>("Message").alpha, 2);
		Do("wait 1");
		Assert.Equal("C", Text("MessageText"));
		Assert.Equal(0f, Get<UIPanel>("Message").alpha, 2);
	}

	[Fact]
	public void PopupCallbacksRunOnceAndTheLastMessageWins()
	{
		MessagePopupManager P = MessagePopupManager.Instance;
		int Yes = 0, No = 0;
		// While a popup is up, taps elsewhere throw. After No, calling the click handlers again
		// runs no callback.
		P.ShowMessage("Q", "Sure?", () => Yes++, () => No++);
		Assert.Contains("popup: Q | Sure? | [PopupYes: Yes] [PopupNo: No]", Shown());
		Assert.ThrowsAny<Exception>(() => Do("tap Play"));
		Do("tap PopupNo");
		P.OnNoClick();
		P.OnYesClick();
		Assert.Equal((0, 1), (Yes, No));
		Assert.DoesNotContain("popup:", Shown());
		// The second ShowMessage replaces the first, so only its Ok callback, worth 10, runs, and
		// it runs only once.
		P.ShowMessage("Q", "Sure?", () => Yes++, () => No++);
		P.ShowMessage("Note", "Done.", () => Yes += 10, "Fine");
		Assert.Contains("popup: Note | Done. | [PopupOk: Fine]", Shown());
		Do("tap PopupOk");
		P.OnYesClick();
		Assert.Equal((10, 1), (Yes, No));
	}

	[Fact]
	public void DebugLogHidesEditorLinesLiftsTheClampAndKeeps20Lines()
	{
		// The digits here index from '1', giving the same four corners in the same order as the
		// other logger test.
		foreach (string P in "1234223432344234".Select(C => new[] { "800 650", "1100 650", "800 450", "1100 450" }[C - '1'])) Do("click " + P);
		// A line starting with Editor: is never drawn. Seven repeats of again show the x 5 clamp,
		// and a different line removes it. Of 25 numbered lines only the last 20, 5 to 24, stay.
		Debug.Log("Editor: hidden");
		for (int i = 0; i < 7; i++) Debug.Log("again");
		Do("wait 0.1");
		Assert.DoesNotContain(GUI.Drawn, T => T.Contains("Editor:"));
		Assert.Contains("Repeated message clamped! x 5", GUI.Drawn);
		Debug.Log("other");
		Do("wait 0.1");
		Assert.DoesNotContain("Repeated message clamped! x 5", GUI.Drawn);
		for (int i = 0; i < 25; i++) Debug.Log("line " + i);
		Do("wait 0.1");
		Assert.Contains(GUI.Drawn, T => T.StartsWith("[** Log line 5]"));
		Assert.DoesNotContain(GUI.Drawn, T => T.Contains(" line 4]"));
		Do("gui Clear", "wait 0.1");
		Assert.DoesNotContain(GUI.Drawn, T => T.Contains("line"));
	}
}

public class RideRuleTests : RuleTest
{
	static VehicleManager Vm { get { return VehicleManager.Instance; } }

	[Theory]
	[InlineData(2, 3, 4, "Cinematic Chase Camera")]
	[InlineData(7, 0, 1, "1st Person Camera")]
	public void SavedCameraAngleSkipsTheRemovedOneAndOutOfRangeIsThirdPerson(int Saved, int Read, int Next, string Message)
	{
		// A saved 2 reads as 3, skipping the removed angle, and an out-of-range 7 reads as 0. A
		// camera tap advances the angle, saves it and shows its name. Angle 1 culls layer 8, and
		// every other angle draws all layers.
		PlayerPrefs.SetInt("CameraAngle", Saved);
		Restart();
		Assert.Equal(Read, CameraManager.Instance.CameraAngle);
		FreeRide(0);
		Do("tap CameraButton");
		Assert.Equal(Next, CameraManager.Instance.CameraAngle);
		Assert.Equal(Message, Text("MessageText"));
		Assert.Equal(Next, PlayerPrefs.GetInt("CameraAngle"));
		Assert.Equal(Next == 1 ? ~(1 << 8) : -1, Get<Camera>("MainCamera").cullingMask);
	}

	[Fact]
	public void ABikeWithoutSirenStaysSilent()
	{
		FreeRide(0);
		// A total of 5 miles unlocks bike 1, which has no siren, so after switching the siren
		// stays None and the first bike's Stinger audio does not play.
		Vm.TotalDriveDistance = 5;
		Do("tap SirenButton", "tap HudBikes", "tap BikeRight", "tap ConfirmBike", "tap SirenButton");
		Assert.Equal(1, Vm.ActiveVehicleId);
		Assert.Equal("None", Text("SirenLabel"));
		Assert.False(Vm.IsActiveVehicleSirenOn());
		Assert.False(Get<AudioSource>("Bike0Stinger").isPlaying);
	}

	[Fact]
	public void FuelRunsDryOnlyInALevelAndAsksAgainAfterARefuel()
	{
		FuelManager F = FuelManager.Instance;
		// Draining outside a level brings no popup. With min above max, a ride starts at the min,
		// 0.003. Empty fuel stops the miles, and after a refuel the popup returns, for a total of
		// 2 refuels.
		F.DrainFuel(20);
		Assert.DoesNotContain("popup:", Shown());
		F.MaxFuel = 0.001f;
		F.MinFuel = 0.003f;
		FreeRide(0);
		Assert.Equal(0.003f, F.Fuel);
		Do("key W", "wait 3");
		Assert.Contains("popup: Out of fuel!", Shown());
		Assert.Contains("[PopupOk: Refuel]", Shown());
		Assert.Equal(0f, F.Fuel);
		float Miles = Vm.TotalDriveDistance;
		Do("wait 1");
		Assert.Equal(Miles, Vm.TotalDriveDistance);
		Do("tap PopupOk");
		Assert.Equal(1f, Time.timeScale);
		Do("wait 3");
		Assert.Contains("popup: Out of fuel!", Shown());
		Do("tap PopupOk");
		Assert.Equal(2, GameManager.Instance.AnalyticsTotalRefuels);
	}

	[Fact]
	public void SkidStripsContinueByIndexAndRestartAtMinusOne()
	{
		Skidmarks S = Skidmarks.Instance;
		// An intensity at or below 0 returns -1 and adds nothing. A last index of -1 starts a new
		// strip, and a valid one continues it.
		Assert.Equal(-1, S.AddSkidMark(Vector3.zero, Vector3.up, -0.5f, -1));
		Assert.Equal(0, S.AddSkidMark(Vector3.zero, Vector3.up, 2f, -1));
		Assert.Equal(1, S.AddSkidMark(Vector3.forward, Vector3.up, 0.5f, 0));
		Assert.Equal(2, S.AddSkidMark(Vector3.right, Vector3.up, 0.5f, -1));
		Do("wait 0.1");
		// Vertices 6 and 7 lie 0.1375 either side of the forward mark, 0.02 up, and vertex 8 is
		// still zero; the colors at 4 and 6 have alpha 1 and 0.5.
		Mesh M = Get<MeshFilter>("Skidmarks").mesh;
		Vector3[] V = M.vertices;
		Assert.Equal(new Vector3(-0.1375f, 0.02f, 1f), V[6]);
		Assert.Equal(new Vector3(0.1375f, 0.02f, 1f), V[7]);
		Assert.Equal(Vector3.zero, V[8]);
		Assert.Equal(1f, M.colors[4].a);
		Assert.Equal(0.5f, M.colors[6].a);
	}

	[Fact]
	public void SkidMarksNeedGroundSpeedAndABrake()
	{
		// Braking off the street adds no marks, and back on it marks appear. Releasing the brake
		// stops them and LeftShift starts them again. After 2 s of S no new mark comes in 0.5 s.
		Func<int> Marks = () => Skidmarks.Instance.LastSkidmarkUID;
		FreeRide(0);
		Do("key W", "wait 3", "unkey W", "untrigger Bike0Sensor Street0", "key S", "wait 0.2");
		Assert.Equal(0, Marks());
		Do("trigger Bike0Sensor Street0", "wait 0.2");
		int N = Marks();
		Assert.True(N > 0);
		Do("unkey S", "wait 0.1");
		Assert.Equal(N, Marks());
		Do("key LeftShift", "wait 0.2");
		Assert.True(Marks() > N);
		Do("unkey LeftShift", "key S", "wait 2");
		N = Marks();
		Do("wait 0.5");
		Assert.Equal(N, Marks());
	}

	[Theory]
	[InlineData(0, "300", -0.25f, 0)]
	[InlineData(0, "-300 -300", 0.666f, 1)]
	[InlineData(0, "-100", 0.234f, 1)]
	[InlineData(3, "100", 1.764f, 2)]
	[InlineData(5, "-300", 3.58f, 5)]
	public void BikeDragStepsOncePerDragAndClampsAtTheEnds(int Start, string Drags, float Camera, int End)
	{
		// Traces: from 0, +300 shows camera -0.25 and stays on 0. Two -300 drags and one -100 both
		// end on 1. From 3, +100 ends on 2, and from 5, -300 stays on the last bike.
		Do("tap Bikes");
		for (int i = 0; i < Start; i++) Do("tap BikeRight");
		Do("wait 1");
		foreach (string Dx in Drags.Split(' ')) Do("drag BikeDrag " + Dx + " 0");
		Do("wait 0.5");
		Assert.Equal(Camera, Obj("BikeStageCamera").transform.position.x, 2);
		Do("release BikeDrag");
		Assert.Equal(End, BikeSelectionHandler.Instance.ActiveSelectedID);
		Assert.StartsWith(Vm.Vehicles[End].BikeName + " ", Text("BikeName"));
	}

	static Transform[] Cars()
	{
		// Traffic cars are clones on layer 10; names starting with AI are left out.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(T => T.name.EndsWith("(Clone)") && T.gameObject.layer == 10 && !T.name.StartsWith("AI")).ToArray();
	}

	[Fact]
	public void TrucksAreBlacklistedOnlyInTheirMission()
	{
		Mission(0, 3);
		// Mission 3 spawns 300 traffic cars with no truck, and free ride 1 has trucks.
		Assert.Equal(300, Cars().Length);
		Assert.DoesNotContain(Cars(), T => T.name.StartsWith("Truck"));
		Do("tap PauseButton", "tap QuitLevel", "tap MissionBack", "tap FreeRide1", "wait 3");
		Assert.Contains(Cars(), T => T.name.StartsWith("Truck"));
	}

	[Theory]
	[InlineData("Bike0", 0.5f, true)]
	[InlineData("Bike0", -0.5f, false)]
	[InlineData("Bike0", 2f, false)]
	[InlineData("AIVan(Clone)", 0.5f, true)]
	public void ACarStopsForTheBikeOrTargetJustAhead(string Who, float Ahead, bool Stops)
	{
		if (Who == "Bike0") FreeRide(0);
		else Mission(0, 2);
		Transform Car = Cars()[0];
		// A car stops for a bike half its stop distance ahead, but not for one behind or two stop
		// distances ahead; the mission van stops it too.
		Move(Who, Car.position + Car.forward * Ahead * TrafficLaneManager.Instance.StopDistance);
		Vector3 At = Car.position;
		Do("wait 0.5");
		Assert.Equal(Stops, Car.position == At);
	}

	[Fact]
	public void ClosedIntersectionsHoldTrafficUntilItIsDespawned()
	{
		FreeRide(0);
		// With 40 intersections closed and 40 s to settle, all traffic stands still. A new ride
		// respawns it and it moves again.
		for (int i = 0; i < 40; i++) TrafficLaneManager.Instance.CloseIntersection(i);
		Do("wait 40");
		Vector3[] At = Cars().Select(T => T.position).ToArray();
		Do("wait 1");
		Assert.Equal(At, Cars().Select(T => T.position).ToArray());
		Do("tap PauseButton", "tap QuitLevel", "tap FreeRide0", "wait 3");
		At = Cars().Select(T => T.position).ToArray();
		Do("wait 1");
		Assert.NotEqual(At, Cars().Select(T => T.position).ToArray());
	}

	// Lean or speed Past the limit for what is touched; Left leans the other way.
	[Theory]
	[InlineData("Street", -10f, false, false)]
	[InlineData("Street", 10f, false, true)]
	[InlineData("Street", 10f, true, true)]
	[InlineData("PlayerEasierFallOff", -5f, false, false)]
	[InlineData("PlayerEasierFallOff", 5f, false, true)]
	[InlineData("Untagged", -3f, false, false)]
	[InlineData("Untagged", 3f, false, true)]
	[InlineData("PlayerWontFallOff", 30f, false, false)]
	public void CrashThresholdsByWhatTheBikeTouches(string Tag, float Past, bool Left, bool Crashes)
	{
		FreeRide(0);
		BikeAnimation A = Get<BikeAnimation>("Bike0Rider");
		// Lean is the tag's fall-off angle plus Past. Speed is zero except for Untagged and
		// PlayerWontFallOff, where crash speed plus Past plus 0.5 is divided by 2.23694, the
		// miles-per-hour to metres-per-second factor.
		float Lean = Tag == "Untagged" ? 0 : (Tag == "Street" ? A.StreetFallOffAngle : A.EasierFallOffAngle) + Past;
		float Speed = Tag == "Untagged" || Tag == "PlayerWontFallOff" ? (A.CrashSpeed + Past + 0.5f) / 2.23694f : 0;
		GameObject Wall = new GameObject("Wall");
		Wall.AddComponent<BoxCollider>();
		Wall.tag = Tag;
		Transform Bike = Obj("Bike0").transform;
		Get<Rigidbody>("Bike0").velocity = Bike.forward * Speed;
		Bike.eulerAngles = new Vector3(0, Bike.eulerAngles.y, Left ? -Lean : Lean);
		Do("untrigger Bike0Sensor Street0", "trigger Bike0Sensor Wall");
		Assert.Equal(Crashes, Vm.GetActiveVehicle().BikeScript.Crashed);
		Assert.Equal(Crashes, Shown().Contains("Bike0Crash"));
		// The bike still counts as touching ground after the wall trigger, crash or not.
		Assert.True(Vm.GetActiveVehicle().BikeScript.BikeTouchingGround);
	}
}
