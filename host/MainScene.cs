/*
 * Builds the whole Main scene in code: it creates each GameObject, adds its components and sets
 * the inspector fields the editor would otherwise store. Build names the layers, registers
 * builders for the two map scenes and hands BuildMain to Engine.BuildScene. BuildMain then creates
 * the managers, cameras, UI screens, player bikes, mission data and traffic, in that order. The
 * screen helpers share static state: Sm is the ScreenManager that screens join, UI is the UI root,
 * and Highlight is the button list of the screen being built. Scr must therefore run before the
 * Btn and Banner calls meant for that screen. Parentless objects are kept in Roots so Find can
 * reach them while hidden, and prefabs are taken back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using BA = ButtonHandler.ButtonActions;
using ST = ScreenManager.ScreenType;
using UM = VehicleManager.VehicleUnlockMethod;
using MT = MissionManager.MissionTypes;
using TouchType = VehicleAccelButtonHandler.Type;

/// <summary>
/// The Main scene as the editor holds it, built in code: every object with its components and inspector fields.
/// </summary>
public static class MainScene
{
	#region Builders
	/// <summary>Root objects of the built scenes; Find searches them for inactive objects.</summary>
	public static readonly List<GameObject> Roots = new List<GameObject>();
	/// <summary>
	/// Position of both maps' free-ride spawn points, at (0, 0, -200).
	/// </summary>
	public static readonly Vector3 FreeSpawn = new Vector3(0, 0, -200);
	/// <summary>
	/// Start of the AI vehicle prefabs. It is also the base for follow-type mission starts and for
	/// the AI path points.
	/// </summary>
	static readonly Vector3 AIStart = new Vector3(100, 0, 0);
	/// <summary>
	/// Indexed by mode id m (0 or 1) for button captions and ModeData.ModeName; the mission screen
	/// title uses index 1.
	/// </summary>
	static readonly string[] ModeNames = { "Patrol", "Pursuit" };
	/// <summary>
	/// Prefix for the banner URLs; a package id is appended to it.
	/// </summary>
	const string Store = "https://play.google.com/store/apps/details?id=";

	/// <summary>
	/// Set in BuildMain before any Scr call, because Scr adds every screen to Sm.Screens.
	/// </summary>
	static ScreenManager Sm;
	static Transform UI;
	/// <summary>
	/// Reassigned by each Scr call, and by the HUD and popup code, so Btn and Banner calls join
	/// whichever screen was opened last.
	/// </summary>
	static List<ScreenButtons> Highlight;

	/// <summary>
	/// A parentless object goes into Roots. Otherwise SetParent with worldPositionStays false keeps
	/// it in the parent's space, and Pos is applied as the local position.
	/// </summary>
	public static GameObject Go(string Name, Transform Parent = null, Vector3 Pos = default(Vector3))
	{
		GameObject G = new GameObject(Name);
		if (Parent != null) G.transform.SetParent(Parent, false);
		else Roots.Add(G);
		G.transform.localPosition = Pos;
		return G;
	}

	/// <summary>
	/// Returns the same object so it can wrap Go inline. Hidden objects are skipped by
	/// FindObjectsOfType, which is why Find also walks Roots.
	/// </summary>
	public static GameObject Off(GameObject G)
	{
		G.SetActive(false);
		return G;
	}

	/// <summary>
	/// Adds the component and then runs Fill, so its serialized fields are not null, as in an
	/// editor-made object. The component is returned so callers can chain field sets.
	/// </summary>
	public static T A<T>(this GameObject G) where T : Component
	{
		T C = G.AddComponent<T>();
		Fill(C);
		return C;
	}

	// Serialized strings, arrays, lists and [Serializable] classes start empty, as the editor gives them.
	static void Fill(object O)
	{
		// Walks from the runtime type up through its base types and stops at MonoBehaviour,
		// Component or object, so Unity's own base fields are not touched. DeclaredOnly handles
		// each level's fields once.
		for (Type T = O.GetType(); T != typeof(MonoBehaviour) && T != typeof(Component) && T != typeof(object); T = T.BaseType)
			foreach (FieldInfo F in T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type FT = F.FieldType;
				// Skips readonly fields, [NonSerialized] fields, private fields without
				// [SerializeField] and fields already set, so values from field initializers
				// survive. Value types such as ints, enums and Vector3 are left as they are.
				if (F.IsInitOnly || F.IsNotSerialized || !(F.IsPublic || F.IsDefined(typeof(SerializeField))) || F.GetValue(O) != null) continue;
				// A null string becomes empty, and a null array becomes a zero-length array of its
				// element type.
				if (FT == typeof(string)) F.SetValue(O, "");
				else if (FT.IsArray) F.SetValue(O, Array.CreateInstance(FT.GetElementType(), 0));
				else if (FT.IsClass && FT.IsSerializable && !typeof(Delegate).IsAssignableFrom(FT) && FT.GetConstructor(Type.EmptyTypes) != null)
				{
					object V = Activator.CreateInstance(FT);
					// Filled recursively so the nested object's own strings and lists are not null
					// either.
					Fill(V);
					F.SetValue(O, V);
				}
			}
	}

	/// <summary>
	/// After Engine.MakePrefab, the object is dropped from Roots so Find no longer returns the
	/// template. Only parentless objects are ever in Roots.
	/// </summary>
	static GameObject Prefab(GameObject G)
	{
		Engine.MakePrefab(G);
		Roots.Remove(G);
		return G;
	}

	/// <summary>
	/// The clip holds Length seconds of mono audio at 44100 Hz; the default 1 s gives 44100
	/// samples. playOnAwake is off so nothing plays when the scene starts.
	/// </summary>
	public static AudioSource Snd(Transform Parent, string Name, float Length = 1f, bool Loop = false)
	{
		AudioSource S = Go(Name, Parent).A<AudioSource>();
		S.clip = AudioClip.Create(Name, (int)(Length * 44100), 1, 44100, false);
		S.playOnAwake = false;
		S.loop = Loop;
		return S;
	}

	static UILabel Label(Transform Parent, string Name, string Text = "")
	{
		UILabel L = Go(Name, Parent).A<UILabel>();
		L.text = Text;
		return L;
	}

	static UISprite Sprite(Transform Parent, string Name)
	{
		return Go(Name, Parent).A<UISprite>();
	}

	/// <summary>
	/// Half-second colour tween starting at From. It is disabled so it does not play on start, and
	/// callers set `to` where they need it.
	/// </summary>
	static TweenColor Tween(GameObject G, Color From)
	{
		TweenColor T = G.A<TweenColor>();
		T.from = From;
		T.duration = 0.5f;
		T.enabled = false;
		return T;
	}

	// A screen button: sprite, caption and ButtonHandler, listed for the screen's controller highlight.
	static ButtonHandler Btn(Transform Parent, string Name, string Text, BA Action, int Value = 0)
	{
		UISprite S = Sprite(Parent, Name);
		Label(S.transform, Name + "Text", Text);
		ButtonHandler B = S.gameObject.A<ButtonHandler>();
		B.Action = Action;
		B.ActionValue = Value;
		Highlight.Add(new ScreenButtons(S, B, null, null, null));
		return B;
	}

	/// <summary>
	/// Touch controls are not added to Highlight, so the controller cannot select them.
	/// </summary>
	static GameObject Touch(Transform Parent, string Name, TouchType Type)
	{
		UISprite S = Sprite(Parent, Name);
		S.gameObject.A<VehicleAccelButtonHandler>().ButtonType = Type;
		return S.gameObject;
	}

	/// <summary>
	/// The IAS_Handler gets the banner id and whether it is a backscreen banner. Its star sprite
	/// starts hidden, and the banner takes a highlight slot holding texture and handler instead of
	/// sprite and button.
	/// </summary>
	static void Banner(Transform Parent, string Name, int Id, bool Backscreen)
	{
		UITexture T = Go(Name, Parent).A<UITexture>();
		IAS_Handler H = T.gameObject.A<IAS_Handler>();
		H.bannerID = Id;
		H.backscreen_ad = Backscreen;
		H.LinkedStars = Off(Sprite(T.transform, Name + "Stars").gameObject);
		Highlight.Add(new ScreenButtons(null, null, T, H, null));
	}

	/// <summary>
	/// Creates the screen as a hidden child of UI, so every screen made this way starts hidden.
	/// </summary>
	static Transform Scr(ST Type, string Name)
	{
		return Scr(Type, Off(Go(Name, UI)));
	}

	// Components the screen holds before its highlight handler are updated before it, and so read the menu navigation first.
	static Transform Scr(ST Type, GameObject G)
	{
		// From here Highlight points at this handler's Buttons list, which Fill has created.
		// Screens are added to Sm.Screens in the order they are built.
		ScreenOptionHighlightHandler H = G.A<ScreenOptionHighlightHandler>();
		H.ScreenType = Type;
		Highlight = H.Buttons;
		Sm.Screens.Add(G);
		return G.transform;
	}
	#endregion

	#region Build
	public static void Build()
	{
		// Cleared so a second build does not keep roots from the first.
		Roots.Clear();
		string[] Layers = { "Player", "Bike", "Traffic", "Street", "Props" };
		// Names user layers 8 to 12. Elsewhere 8 (Player) holds the player bikes, 9 (Bike) the
		// crash sensors and 10 (Traffic) traffic and AI vehicles.
		for (int i = 0; i < Layers.Length; i++) LayerMask.SetLayerName(8 + i, Layers[i]);
		// The map builders run through the lambdas, so Maps.Build happens only when the scene is
		// built, with map index 0 or 1.
		SceneManager.RegisterScene("Map0", () => Maps.Build(0));
		SceneManager.RegisterScene("Map1", () => Maps.Build(1));
		Engine.BuildScene(BuildMain);
	}

	/// <summary>A shown object of that name, else a hidden one; a level button also answers to MissionMODE_ID.</summary>
	public static GameObject Find(string Name)
	{
		// FindObjectsOfType returns only active objects, so visible matches win. The second pass
		// searches Roots with includeInactive true, and the null check skips destroyed roots. The
		// first match is returned, or null when nothing matches.
		foreach (Transform T in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (Named(T.gameObject, Name)) return T.gameObject;
		foreach (GameObject R in Roots)
			if (R != null)
				foreach (Transform T in R.GetComponentsInChildren<Transform>(true))
					if (Named(T.gameObject, Name)) return T.gameObject;
		return null;
	}

	static bool Named(GameObject G, string Name)
	{
		LevelButtonHandler H = G.GetComponent<LevelButtonHandler>();
		// A level button answers to its alias only while itself active: ModeId 1 and MissionId 3
		// give "Mission1_3".
		return G.name == Name || (H != null && G.activeSelf && Name == "Mission" + H.ModeId + "_" + H.MissionId);
	}

	static void BuildMain()
	{
		InputManager Im = Go("InputManager").A<InputManager>();
		// Fills the input map before other managers are created.
		ButtonMap(Im.ButtonMap);
		GameObject Sounds = Go("SoundManager");
		SoundManager Sound = Sounds.A<SoundManager>();
		AudioMixer Mixer = new AudioMixer { name = "MainMixer" };
		Sound.AudioMixers.Add(Mixer);
		// One silent AudioSource per SoundList value, in enum order, each a child of SoundManager
		// named after the value.
		foreach (SoundManager.SoundList S in Enum.GetValues(typeof(SoundManager.SoundList)))
			Sound.SourceList.Add(Snd(Sounds.transform, S.ToString()));
		Go("SaveDataManager").A<SaveDataManager>();
		Sm = Go("ScreenManager").A<ScreenManager>();
		GameManager Gm = Go("GameManager").A<GameManager>();
		Gm.MainAudioMixer = Mixer;
		// The Android TV build when GAME_ANDROID_TV is 1, else the phone build
		Gm.IsAndroidTVBuild = Environment.GetEnvironmentVariable("GAME_ANDROID_TV") == "1";
		// Two null slots, one per map index, for the map objects.
		Gm.MapObjects.AddRange(new GameObject[2]);
		MissionManager Mm = Go("MissionManager").A<MissionManager>();
		VehicleManager Vm = Go("VehicleManager").A<VehicleManager>();
		TrafficLaneManager Tl = Go("TrafficLaneManager").A<TrafficLaneManager>();
		Go("FuelManager").A<FuelManager>();
		CameraManager Cm = Go("CameraManager").A<CameraManager>();
		MessagePopupManager Mp = Go("MessagePopupManager").A<MessagePopupManager>();
		IngameMessageManager Imm = Go("IngameMessageManager").A<IngameMessageManager>();
		IngameLabelManager Ilm = Go("IngameLabelManager").A<IngameLabelManager>();
		Go("AccelerometerManager").A<AccelerometerManager>();
		IAB_Manager Iab = Go("IAB_Manager").A<IAB_Manager>();
		// The product id matches bike 5's InAppPurchaseProductId and the price label below.
		Iab.ItemList.Add(new IABInventory("bike_5", "Chief", ""));
		GameObject Skid = Go("Skidmarks");
		Skid.A<MeshFilter>();
		Skid.A<Skidmarks>();
		// Settings exists here because Fill creates serializable class fields.
		Go("DebugLogger").A<DebugLogger>().Settings.StartHidden = true;
		Go("AdMob_Manager").A<AdMob_Manager>();
		IAS_Manager Ias = Go("IAS_Manager").A<IAS_Manager>();
		// Two URLs in each list; the banners below use ids 0 and 1.
		Ias.MainBannerURLs.AddRange(new[] { Store + "com.example.racer", Store + "com.example.puzzle" });
		Ias.BackscreenBannerURLs.AddRange(new[] { Store + "com.example.flight", Store + "com.example.farm" });
		Go("GoogleAnalytics").A<GoogleAnalytics>();
		Gm.NGUIMainAtlas = Go("MainAtlas").A<UIAtlas>();

		// Cameras
		GameObject Cam = Go("MainCamera", null, new Vector3(0, 5, -10));
		Cam.tag = "MainCamera";
		Cm.MainCamera = Cam.A<Camera>();
		Cam.A<SphereCollider>().isTrigger = true;
		Cam.A<WaterDetectionHandler>();
		// Props stop rendering beyond 150 units and traffic beyond 400.
		Cam.A<LimitRenderDistance>().RenderLimitData.AddRange(new[] { new LayerRenderLimitData { LayerName = "Props", RenderDistance = 150 }, new LayerRenderLimitData { LayerName = "Traffic", RenderDistance = 400 } });
		Cam.A<Vortex>();
		Cam.A<AudioListener>();
		Cm.SkyboxTransform = Go("Skybox").transform;
		// Third person renders every layer (-1). First person clears bit 8, hiding the Player
		// layer that the player bike, rider and limbs sit on.
		Cm.ThirdPersonLayerMask = -1;
		Cm.FirstPersonLayerMask = ~(1 << 8);
		GameObject Root = Go("UIRoot");
		// Layer 5 is Unity's UI layer, the only one the UI camera culls in.
		Root.layer = 5;
		UI = Root.transform;
		// With manualHeight 720, a scale of 2/720 makes 720 pixels span 2 units, which is the view
		// height of the orthographic camera with size 1 (twice the size).
		UI.localScale = Vector3.one * (2f / 720);
		Gm.NGUIUIRoot = Root.A<UIRoot>();
		Gm.NGUIUIRoot.manualHeight = 720;
		Camera UICam = Go("UICamera", UI).A<Camera>();
		UICam.orthographic = true;
		UICam.orthographicSize = 1;
		UICam.cullingMask = 1 << 5;
		// One camera serves as both the GameManager's and the CameraManager's UI camera.
		Gm.NGUIUICamera = Cm.UICamera = UICam;

		// Menu, with the language popup and the banners
		Transform Menu = Scr(ST.Menu, "MenuScreen");
		Label(Menu, "Title", "[b]Motorbike City[/b]");
		Btn(Menu, "Play", "Play", BA.Play);
		Btn(Menu, "Bikes", "Bikes", BA.OpenBikeSelect);
		Btn(Menu, "Sound", "Sound On/Off", BA.SoundToggle);
		Btn(Menu, "MoreGames", "More Games", BA.MoreGames);
		Btn(Menu, "Rate", "Rate", BA.Rate);
		GameObject Lang = Off(Go("LanguagePopup", Menu));
		Lang.A<UIPopupList>();
		Lang.A<LanguageSelection>();
		// Built without Btn, so the language button is not in the menu's highlight list.
		// UIButtonActivate toggles the hidden popup.
		UISprite LangButton = Sprite(Menu, "Language");
		Label(LangButton.transform, "LanguageText", "Language");
		LangButton.gameObject.A<UIButtonActivate>().target = Lang;
		Banner(Menu, "MenuBanner0", 0, false);
		Banner(Menu, "MenuBanner1", 1, false);

		// Mode screen (LevelSelect)
		Transform Modes = Scr(ST.LevelSelect, "ModeScreen");
		// TipRandomizer supplies this label's text, so none is given.
		Label(Modes, "ModeTitle").gameObject.A<TipRandomizer>();
		// ActionValue carries the map index for free ride and the mode index for missions, 0 or 1.
		for (int m = 0; m < 2; m++) Btn(Modes, "FreeRide" + m, "Free Ride: Map " + (m + 1), BA.FreeRide, m);
		for (int m = 0; m < 2; m++) Btn(Modes, "Missions" + m, ModeNames[m] + " Missions", BA.ModeMissions, m);
		Btn(Modes, "ModeBack", "Back", BA.BackToMenu);

		// Mission select: ten highlight slots for the centred page's level buttons, then its own buttons
		Transform Ms = Scr(ST.MissionSelect, "MissionScreen");
		// Ten placeholder slots, indices 0 to 9, match the ten level buttons of a page (see
		// PageTemplate), so PrevPage, NextPage and MissionBack sit at 10, 11 and 12.
		for (int i = 0; i < 10; i++) Highlight.Add(new ScreenButtons(null, null, null, null, null));
		LevelSelectPageHandler Pages = Sm.LevelSelectPages = Ms.gameObject.A<LevelSelectPageHandler>();
		// The page handler receives the highlight handler that Scr just added to this screen.
		Pages.ScreenControllerNavigation = Ms.GetComponent<ScreenOptionHighlightHandler>();
		Label(Ms, "MissionTitle", "[FFEE00][b]Tap[/b] a [b]" + ModeNames[1] + "[/b] mission to play![-]\n[sup]Try earn more stars to unlock more bikes![/sup]").gameObject.A<UpdateModeSelectionTitle>();
		for (int m = 0; m < 2; m++)
		{
			// Per mode, one centring container and one pagination indicator sprite, both indexed
			// by mode id.
			Pages.PageCentering.Add(Go("Pages" + m, Ms).A<UICenterOnChild>());
			Sm.PaginationIndicators.Add(Sprite(Go("Pagination" + m, Ms).transform, "PageIndicator" + m));
		}
		Btn(Ms, "PrevPage", "<", BA.PrevPage).PageHandler = Pages;
		Btn(Ms, "NextPage", ">", BA.NextPage).PageHandler = Pages;
		Btn(Ms, "MissionBack", "Back", BA.BackToModes);
		// Sprite with no parent makes a root, which Prefab then removes from Roots.
		Sm.PaginationDotTemplate = Prefab(Sprite(null, "PageDot").gameObject).GetComponent<UISprite>();
		Sm.LevelPageTemplate = PageTemplate();

		// Bike select: labels and overlays, arrows and drag area; the turntable of bikes stands in the world
		// The controller's navigation browses the bikes, so BikeSelectionHandler reads it before the highlight
		GameObject BikeScreen = Off(Go("BikeScreen", UI));
		BikeSelectionHandler Bsh = BikeScreen.A<BikeSelectionHandler>();
		// This overload reuses BikeScreen instead of creating a new object, so its highlight
		// handler comes after BikeSelectionHandler.
		Transform Bs = Scr(ST.BikeSelect, BikeScreen);
		BikeSelectUpdater Bsu = Bs.gameObject.A<BikeSelectUpdater>();
		// The turntable stands 1000 units above the origin, clear of the maps; its camera is 2
		// units back and 0.5 up.
		Transform Stage = Go("BikeStage", null, new Vector3(0, 1000, 0)).transform;
		Bsh.CameraTransform = Go("BikeStageCamera", Stage, new Vector3(0, 0.5f, -2)).transform;
		Bsh.BikeName = Label(Bs, "BikeName");
		Bsh.BikeDescription = Label(Bs, "BikeInfo");
		Bsu.MilesDrivenLabel = Label(Bs, "MilesDriven");
		for (int i = 0; i < 6; i++)
		{
			// Six showcase points 0.666 apart on x (bike 5 at 3.33), scaled to 0.15. Vehicles,
			// LockOverlays and BikeOptions each get six entries in the same order, one per player
			// bike. The lock sprite is shared by LockOverlays and the BikeSelection entry.
			Transform Model = Go("ShowBike" + i, Stage, new Vector3(0.666f * i, 0, 0)).transform;
			Model.localScale = Vector3.one * 0.15f;
			Bsh.Vehicles.Add(Model);
			GameObject Lock = Sprite(Bs, "Lock" + i).gameObject;
			Bsh.LockOverlays.Add(Lock.transform);
			Bsu.BikeOptions.Add(new BikeSelection { BottomLabel = Label(Bs, "BikeLabel" + i), DarkOverlay = Sprite(Bs, "Dark" + i).gameObject, LockOverlay = Lock });
		}
		// The touch and controller price panels become entries 8 and 9 of
		// ControllerInputToggleObjects; the controller one starts hidden.
		GameObject TouchInfo = Go("BikeTouchInfo", Bs);
		Bsh.BikePriceLabelTouch = Label(TouchInfo.transform, "BikePrice");
		Bsh.BikeBonusLabelTouch = Label(TouchInfo.transform, "BikeBonus");
		GameObject PadInfo = Off(Go("BikePadInfo", Bs));
		Bsh.BikePriceLabelController = Label(PadInfo.transform, "BikePricePad");
		Bsh.BikeBonusLabelController = Label(PadInfo.transform, "BikeBonusPad");
		// The label shows bike_5's price after "Buy now: ". Registering it with the IAB manager
		// ties the label to that product.
		IAB_PriceHandler Price = Label(Bs, "Bike5Price").gameObject.A<IAB_PriceHandler>();
		Price.ProductID = "bike_5";
		Price.PrependString = "Buy now: ";
		Iab.PriceHandlers.Add(Price);
		foreach (BikeSelectDragHandler.ClickAction Click in Enum.GetValues(typeof(BikeSelectDragHandler.ClickAction)))
		{
			// Each ClickAction value's integer picks a name, so the enum is expected to have
			// values 0 to 2, in the order drag, left, right.
			BikeSelectDragHandler D = Sprite(Bs, new[] { "BikeDrag", "BikeLeft", "BikeRight" }[(int)Click]).gameObject.A<BikeSelectDragHandler>();
			D.HandlerScript = Bsh;
			D.ActionWhenClicked = Click;
		}
		// ConfirmBike needs the selection handler to know which bike is chosen.
		Btn(Bs, "ConfirmBike", "Select", BA.ConfirmBike).BikeSelection = Bsh;
		Btn(Bs, "CloseBikes", "Close", BA.CloseBikeSelect);

		// Loading has only a label, so its highlight list stays empty.
		Label(Scr(ST.Loading, "LoadingScreen"), "LoadingText", "Loading...");

		Transform Cs = Scr(ST.ControlSelect, "ControlScreen");
		Label(Cs, "ControlTitle", "How do you want to steer?");
		Btn(Cs, "ChooseJoystick", "Joystick", BA.ControlJoystick);
		Btn(Cs, "ChooseTilt", "Tilt", BA.ControlTilt);

		// In-game HUD: labels, buttons, touch controls, mission widgets and messages; no controller highlight, the controller rides the bike
		Transform Hud = Off(Go("HUD", UI)).transform;
		// The HUD joins Screens without Scr, so it has no highlight handler.
		Sm.Screens.Add(Hud.gameObject);
		// A detached list that catches the HUD's Btn entries and is never read by a screen.
		Highlight = new List<ScreenButtons>();
		Vm.IngameSpeedometerLabel = Label(Hud, "Speed");
		Vm.IngameTotalDriveDistanceLabel = Label(Hud, "Miles");
		Ilm.SirenLabel = Label(Hud, "SirenLabel");
		Btn(Hud, "CameraButton", "Camera", BA.CameraAngle);
		Btn(Hud, "SirenButton", "Siren", BA.Siren);
		// Ping-pongs the HUD bikes button between white and yellow. Tween leaves it disabled, and
		// it is handed to GameManager as BikeSelectFlash.
		TweenColor Flash = Tween(Btn(Hud, "HudBikes", "Bikes", BA.OpenBikeSelect).gameObject, Color.white);
		Flash.to = Color.yellow;
		Flash.style = UITweener.Style.PingPong;
		Gm.BikeSelectFlash = Flash;
		// Joystick and steer buttons share one container, and the tilt hint has another, so one
		// control scheme can be shown at a time.
		GameObject ButtonControls = Gm.ButtonControlsContainer = Go("ButtonControls", Hud);
		Joystick_NGUI Joy = Go("Joystick", ButtonControls.transform).A<Joystick_NGUI>();
		Joy.JoystickObject = Sprite(Joy.transform, "JoystickKnob").gameObject;
		Touch(ButtonControls.transform, "SteerLeft", TouchType.LeftTurn);
		Touch(ButtonControls.transform, "SteerRight", TouchType.RightTurn);
		GameObject TiltControls = Gm.TiltControlsContainer = Go("TiltControls", Hud);
		Label(TiltControls.transform, "TiltHint", "Tilt to steer");
		// Indices 0-8 are touch controls (2 is the touch-mode reference), 9 the controller UI.
		Gm.ControllerInputToggleObjects.AddRange(new[] { ButtonControls, TiltControls, Btn(Hud, "PauseButton", "Pause", BA.Pause).gameObject,
			Touch(Hud, "Accelerate", TouchType.Accelerator), Touch(Hud, "Brake", TouchType.Break), Touch(Hud, "LeanForward", TouchType.LeanForward),
			Touch(Hud, "LeanBack", TouchType.LeanBackward), Btn(Hud, "ChangeControls", "Controls", BA.ChangeControls).gameObject, TouchInfo, PadInfo });
		// Each mission meter is a container sprite holding a label and an inner bar sprite; the
		// spook meter has its own set.
		Mm.MissionBriefContainer = Sprite(Hud, "Brief");
		Mm.MissionBriefLabel = Label(Mm.MissionBriefContainer.transform, "BriefText");
		Mm.ObjectiveMeterContainer = Sprite(Hud, "Objective");
		Mm.ObjectMeterLabel = Label(Mm.ObjectiveMeterContainer.transform, "ObjectiveText");
		Mm.ObjectiveMeterInnerBar = Sprite(Mm.ObjectiveMeterContainer.transform, "ObjectiveBar");
		Mm.SpookMeterObjectiveMeterContainer = Sprite(Hud, "SpookMeter");
		Mm.SpookMeterObjectiveMeterLabel = Label(Mm.SpookMeterObjectiveMeterContainer.transform, "SpookText");
		Mm.SpookMeterObjectiveMeterInnerBar = Sprite(Mm.SpookMeterObjectiveMeterContainer.transform, "SpookBar");
		Mm.ArrowContainer = Sprite(Hud, "Arrow");
		UISprite Needle = Sprite(Mm.ArrowContainer.transform, "ArrowNeedle");
		Mm.ArrowTransform = Needle.transform;
		// The arrow needle's tween starts from yellow.
		Mm.ArrowTween = Tween(Needle.gameObject, Color.yellow);
		Mm.MovementTutorialMessage = Off(Go("Tutorial", Hud));
		Mm.MovementTutorialLabel = Label(Mm.MovementTutorialMessage.transform, "TutorialText");
		Imm.MessageContainer = Go("Message", Hud).A<UIPanel>();
		Imm.MessageLabel = Label(Imm.MessageContainer.transform, "MessageText");

		Transform Ps = Scr(ST.Pause, "PauseScreen");
		Label(Ps, "PausedText", "Paused");
		Btn(Ps, "Resume", "Resume", BA.Resume);
		Btn(Ps, "QuitLevel", "Quit Level", BA.QuitLevel);
		// The square ad sprite uses DisplaySquareGoogleBannerSelfPos.
		Sprite(Ps, "SquareAd").gameObject.A<DisplaySquareGoogleBannerSelfPos>();

		Transform Back = Scr(ST.Backscreen, "BackScreen");
		Label(Back, "BackText", "Leaving already? Try our other games!");
		// The same banner ids, 0 and 1, as the menu, flagged as backscreen banners.
		Banner(Back, "BackBanner0", 0, true);
		Banner(Back, "BackBanner1", 1, true);
		Btn(Back, "CloseBack", "Back to the game", BA.CloseBackscreen);

		// Mission end screens; their overlay (with a touch-blocking collider) covers the buttons for 5 seconds
		foreach (bool Won in new[] { true, false })
		{
			// The prefix builds names such as CompleteScreen or FailedOverlay.
			string P = Won ? "Complete" : "Failed";
			Transform S = Scr(Won ? ST.MissionComplete : ST.MissionFailed, P + "Screen");
			Label(S, P + "Title", Won ? "Mission Complete!" : "Mission Failed!");
			// Only the won screen gets stars: the Won condition ends the loop at once for the
			// failed screen. Each star tween goes into its own list.
			List<UITweener>[] Stars = { Mm.Star0Tweens, Mm.Star1Tweens, Mm.Star2Tweens };
			for (int i = 0; Won && i < 3; i++) Stars[i].Add(Tween(Sprite(S, "Star" + i).gameObject, Color.white));
			UILabel Message = Label(S, P + "Message");
			// EndMessages, MessageTweens, MissionEndDisableOverlays and MissionEndProgressBar each
			// get two entries, index 0 for complete and 1 for failed. The message tween starts
			// from transparent white.
			Mm.EndMessages.Add(Message);
			Mm.MessageTweens.Add(Tween(Message.gameObject, new Color(1, 1, 1, 0)));
			// The button is named NextLevel or SkipLevel, but both run the NextLevel action.
			Btn(S, Won ? "NextLevel" : "SkipLevel", "Next Level", BA.NextLevel);
			Btn(S, "Retry" + P, "Retry", BA.RetryLevel);
			Btn(S, P + "Back", "Missions", BA.BackToMissionSelect);
			GameObject Overlay = Off(Go(P + "Overlay", S));
			Overlay.A<BoxCollider>();
			Mm.MissionEndDisableOverlays.Add(Overlay);
			Mm.MissionEndProgressBar.Add(Sprite(Overlay.transform, P + "Progress"));
		}

		// Message popup, over every screen (its collider blocks taps on them)
		GameObject Pop = Mp.Container = Off(Go("Popup", UI));
		Pop.A<BoxCollider>();
		ScreenOptionHighlightHandler PopHighlight = Pop.A<ScreenOptionHighlightHandler>();
		PopHighlight.IsPopupMessage = true;
		// From here Btn entries go to the popup's navigation list.
		Highlight = PopHighlight.Buttons;
		Mp.TitleLabel = Label(Pop.transform, "PopupTitle");
		Mp.BodyLabel = Label(Pop.transform, "PopupBody");
		Mp.YesContainer = Btn(Pop.transform, "PopupYes", "Yes", BA.PopupYes).gameObject;
		Mp.NoContainer = Btn(Pop.transform, "PopupNo", "No", BA.PopupNo).gameObject;
		// Ok runs the same PopupYes action as Yes.
		Mp.OkContainer = Btn(Pop.transform, "PopupOk", "Ok", BA.PopupYes).gameObject;
		// includeInactive true is needed because the popup is hidden at this point.
		Mp.YesLabel = Mp.YesContainer.GetComponentInChildren<UILabel>(true);
		Mp.NoLabel = Mp.NoContainer.GetComponentInChildren<UILabel>(true);
		Mp.OkLabel = Mp.OkContainer.GetComponentInChildren<UILabel>(true);
		Cm.UnderwaterUIOverlay = Off(Sprite(UI, "Underwater").gameObject);

		Transform Bikes = Go("PlayerBikes").transform;
		// Six player bikes, index 0 to 5; Bike's data arrays have exactly six entries.
		for (int i = 0; i < 6; i++) Vm.Vehicles.Add(Bike(Bikes, i));
		Missions(Mm, Gm);
		Traffic(Tl);
	}
	#endregion

	#region Parts
	static void ButtonMap(List<ButtonMapping> Map)
	{
		// Name | keyboard | controllers; "~" marks axes. The Default column (unknown or keyboard-named controllers) also reads the keyboard's keys.
		string Rows = "right_trigger||~Joy_RightTrigger;left_trigger||~Joy_LeftTrigger;btn_bottom||JoystickButton0;btn_left||JoystickButton2;" +
			"btn_right|Q|JoystickButton1;btn_top|C|JoystickButton3;btn_start|Return|JoystickButton7;btn_select|Escape|JoystickButton6;" +
			"dpad_up|W,UpArrow|JoystickButton10;dpad_down|S,DownArrow|JoystickButton11;dpad_left|A,LeftArrow|JoystickButton12;dpad_right|D,RightArrow|JoystickButton13;" +
			"left_analog_horizontal|~Horizontal|~Joy_LeftStickX;left_analog_vertical|~Vertical|~Joy_LeftStickY;left_bumper|LeftShift,RightShift|JoystickButton4;right_bumper|N|JoystickButton5";
		// Each row has three fields: P[0] is the mapping name, P[1] the keyboard spec and P[2] the
		// controller spec.
		foreach (string Row in Rows.Split(';'))
		{
			string[] P = Row.Split('|');
			ButtonMapping B = new ButtonMapping { RefName = P[0] };
			Bind(P[1], out B.KeyboardInputType, out B.KeyboardKeyName, out B.KeyboardAxisName);
			// The same controller spec is bound for all four controller columns.
			Bind(P[2], out B.XboxInputType, out B.XboxKeyName, out B.XboxAxisName);
			Bind(P[2], out B.SonyInputType, out B.SonyKeyName, out B.SonyAxisName);
			Bind(P[2], out B.Sony_DS3InputType, out B.Sony_DS3KeyName, out B.Sony_DS3AxisName);
			Bind(P[2], out B.AmazonInputType, out B.AmazonKeyName, out B.AmazonAxisName);
			// For a key row, controller keys come first and keyboard keys follow: btn_right gives
			// "JoystickButton1,Q". An axis row keeps only the controller axes. An empty keyboard
			// field, as in btn_bottom, leaves a trailing comma that Bind drops.
			Bind(P[2][0] == '~' ? P[2] : P[2] + "," + P[1], out B.DefaultInputType, out B.DefaultKeyName, out B.DefaultAxisName);
			Map.Add(B);
		}
	}

	/// <summary>
	/// A leading "~" makes an Axis binding whose names go into Axes, with no keys. Otherwise each
	/// name is parsed as a KeyCode, and Enum.Parse throws on an unknown name. An empty spec, such
	/// as the trigger rows' keyboard field, gives a Key binding with empty key and axis arrays.
	/// </summary>
	static void Bind(string Spec, out InputManager.InputType Type, out KeyCode[] Keys, out string[] Axes)
	{
		bool Axis = Spec.StartsWith("~");
		string[] Names = Spec.TrimStart('~').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		Type = Axis ? InputManager.InputType.Axis : InputManager.InputType.Key;
		Axes = Axis ? Names : new string[0];
		Keys = Axis ? new KeyCode[0] : Array.ConvertAll(Names, K => (KeyCode)Enum.Parse(typeof(KeyCode), K));
	}

	static LevelPageRef PageTemplate()
	{
		// The page prefab is 1000 wide. It holds ten level buttons, matching the ten placeholder
		// highlight slots on the mission screen.
		GameObject Page = Go("LevelPage");
		LevelPageRef Ref = Page.A<LevelPageRef>();
		Ref.SelfWidget = Page.A<UIWidget>();
		Ref.SelfWidget.width = 1000;
		for (int i = 0; i < 10; i++)
		{
			string N = "Level" + i;
			UISprite B = Sprite(Page.transform, N);
			// Each button bundles its sprite, LevelButtonHandler, id and name labels, and three
			// star sprites.
			Ref.LevelButtons.Add(new LevelButtonData
			{
				Container = B.gameObject, ColouredBackground = B, ButtonHandler = B.gameObject.A<LevelButtonHandler>(),
				MissionID = Label(B.transform, N + "Id"), MissionName = Label(B.transform, N + "Name"),
				Star1 = Sprite(B.transform, N + "Star1"), Star2 = Sprite(B.transform, N + "Star2"), Star3 = Sprite(B.transform, N + "Star3")
			});
		}
		// Drawn over the buttons, its collider blocks taps on a locked page.
		Ref.LockedOverlay = Off(Go("Locked", Page.transform));
		Ref.LockedOverlay.A<BoxCollider>();
		Ref.LockedMessage = Label(Ref.LockedOverlay.transform, "LockedText");
		// Removing the page from Roots keeps Find from returning the template's buttons.
		Prefab(Page);
		return Ref;
	}

	static AIBikeAnimation.IKPointsClass Ik(Transform Parent, string N)
	{
		// Each IK point is a child named after the bike plus a suffix, for example "Bike0GripR" at
		// (0.3, 1, 0). Grips sit at height 1 and pegs at 0.3, mirrored in x.
		Func<string, float, float, Transform> Point = (S, X, Y) => Go(N + S, Parent, new Vector3(X, Y, 0)).transform;
		return new AIBikeAnimation.IKPointsClass { RightHand = Point("GripR", 0.3f, 1f), LeftHand = Point("GripL", -0.3f, 1f), RightFoot = Point("PegR", 0.2f, 0.3f), LeftFoot = Point("PegL", -0.2f, 0.3f) };
	}

	static VehicleData Bike(Transform Parent, int i)
	{
		string N = "Bike" + i;
		// Bikes start hidden, on layer 8 with the Player tag.
		GameObject C = Off(Go(N, Parent));
		C.layer = 8;
		C.tag = "Player";
		Rigidbody Body = C.A<Rigidbody>();
		C.A<BoxCollider>();
		BikeControl Control = C.A<BikeControl>();
		// Top speed rises by 8 per bike: bike 0 gets 80, bike 5 gets 120.
		Control.TopSpeed = 80 + 8 * i;
		C.A<WaterCollisionHandler>();
		SirenHandler Siren = C.A<SirenHandler>();
		Transform Model = Go(N + "Model", C.transform).transform;
		Control.BikeModel = Model;
		Control.RearWheel = Go(N + "RearWheel", Model, new Vector3(0, 0.3f, -0.7f)).transform;

		GameObject Rider = Go(N + "Rider", C.transform, new Vector3(0, 0.8f, -0.2f));
		Rider.layer = 8;
		Rider.A<Animator>();
		BikeAnimation Anim = Control.SelfBikeAnimation = Rider.A<BikeAnimation>();
		// The collision handler and BikeControl share the same BikeAnimation.
		Rider.A<PlayerCollisionHandler>().SelfBikeAnimation = Anim;
		Anim.SelfBike = C.transform;
		Anim.Player = Rider.transform;
		Anim.IKActive = true;
		Anim.IKPoints = Ik(Model, N);
		Anim.CrashSound = Snd(Rider.transform, N + "Crash");
		Anim.PainSound = Snd(Rider.transform, N + "Pain");
		Transform Head = null;
		// Pelvis is placed at height 0 because Head is still null, then Head at 0.7. Both are
		// children of Rider, and after the loop Head holds the head, which CamHead is attached to.
		foreach (string Limb in new[] { "Pelvis", "Head" })
		{
			GameObject L = Go(N + Limb, Rider.transform, new Vector3(0, Head == null ? 0 : 0.7f, 0));
			L.layer = 8;
			L.A<Rigidbody>();
			L.A<BoxCollider>();
			Head = L.transform;
		}

		GameObject Sensor = Go(N + "Sensor", C.transform);
		// The crash sensor is a trigger on layer 9 (Bike), separate from the body collider on
		// layer 8.
		Sensor.layer = 9;
		Sensor.A<BoxCollider>().isTrigger = true;
		CrashCollisionHandler Crash = Sensor.A<CrashCollisionHandler>();
		Crash.SelfBikeControl = Control;
		Crash.SelfBikeAnimation = Anim;

		// Bike 1 has no siren sounds or lights.
		if (i != 1)
		{
			// Three looping one-second siren sources.
			Control.BikeSounds.StingerSiren = Snd(C.transform, N + "Stinger", 1, true);
			Control.BikeSounds.WailSiren = Snd(C.transform, N + "Wail", 1, true);
			Control.BikeSounds.YelpSiren = Snd(C.transform, N + "Yelp", 1, true);
			for (int k = 0; k < 2; k++)
			{
				// Red light at x -0.5 and blue at x 0.5, both disabled. The light and timing lists
				// get one entry per light, so their indices stay aligned. Blue starts 0.25 s after
				// red, and each has 0.25 s on and 0.25 s wait.
				LensFlare Light = Go(N + (k == 0 ? "RedLight" : "BlueLight"), C.transform, new Vector3(k - 0.5f, 1.2f, -0.5f)).A<LensFlare>();
				Light.enabled = false;
				Siren.SirenLights.Add(Light);
				Siren.SirenTimingsStart.Add(0.25f * k);
				Siren.SirenTimingsEnd.Add(0.25f);
				Siren.SirenTimingsWait.Add(0.25f);
			}
		}

		string[] Names = { "Rookie", "Cruiser", "Interceptor", "Highway", "Ranger", "Chief" };
		string[] Skins = { "City Blue", "Night Black", "Hi-Vis", "Highway White", "Forest Green", "Gold Chief" };
		// The unlock method per bike index. Distances, star counts and the mission id below only
		// apply to the matching bikes.
		UM[] How = { UM.TotalDriveDistance, UM.TotalDriveDistance, UM.SessionDriveDistance, UM.TotalMissionStars, UM.TotalMissionsStarsInMode, UM.SpecificMissionCompleteInMode };
		// For bike 2 this gives TopSpeed "96 mph". Bikes 1 and 2 need 5 and 2 distance, bike 3
		// needs 12 stars, bike 4 needs 6 stars in mode 1, and bike 5 needs mission 5 of mode 0
		// complete. Bike 5 alone carries the purchase id.
		return new VehicleData
		{
			BikeName = Names[i], TopSpeed = Control.TopSpeed + " mph", AccelerationRating = i < 3 ? "Good" : "Great", SkinName = Skins[i],
			FunFact = "The " + Names[i] + " is a favourite of the " + Skins[i].ToLowerInvariant() + " squad.", InAppPurchaseProductId = i == 5 ? "bike_5" : "",
			Container = C, BikeScript = Control, Siren = Siren, SelfRigidbody = Body,
			Camera3rdPersonTransform = Go(N + "Cam3rd", C.transform, new Vector3(0, 1.5f, 0)).transform,
			Camera1stPersonTransform_Bike = Go(N + "Cam1st", Model, new Vector3(0, 1.2f, 0.3f)).transform,
			Camera1stPersonTransform_Player = Go(N + "CamHead", Head).transform,
			UnlockMethod = How[i], MilageNeededToUse = new[] { 0f, 5f, 2f, 0f, 0f, 0f }[i],
			MissionStarsNeededToUse = i == 3 ? 12 : i == 4 ? 6 : 0, MissionStarsModeNeededToUse = i == 4 ? 1 : 0,
			MissionCompletedModeID = 0, MissionCompletedLevelID = i == 5 ? 5 : 0
		};
	}

	static GameObject AI(string N, bool IsBike)
	{
		// AI vehicles sit on layer 10 (Traffic), starting at AIStart.
		GameObject G = Go(N, null, AIStart);
		G.layer = 10;
		NavAgentTest Agent = G.A<NavAgentTest>();
		Agent.SelfRigidbody = G.A<Rigidbody>();
		Agent.SelfRigidbody.mass = 1500;
		G.A<BoxCollider>();
		Agent.WheelTransforms = new Transform[4];
		Agent.FrontWheels = new WheelCollider[2];
		Agent.RearWheels = new WheelCollider[2];
		for (int w = 0; w < 4; w++)
		{
			// Even w goes left (x -0.8) and odd w right; w 0 and 1 are front wheels (z 1.3), 2 and
			// 3 rear. Each wheel's visual transform and its collider are separate objects at the
			// same point.
			Vector3 At = new Vector3(w % 2 == 0 ? -0.8f : 0.8f, 0.3f, w < 2 ? 1.3f : -1.3f);
			Agent.WheelTransforms[w] = Go(N + "Wheel" + w, G.transform, At).transform;
			WheelCollider Wheel = Go(N + "WheelCollider" + w, G.transform, At).A<WheelCollider>();
			if (w < 2) Agent.FrontWheels[w] = Wheel;
			else Agent.RearWheels[w - 2] = Wheel;
		}
		Agent.VehicleParts.Add(Go(N + "Body", G.transform).A<MeshRenderer>());
		Agent.SmokeParticles = Go(N + "Smoke", G.transform).A<ParticleSystem>();
		// emission returns a module struct, so it is copied to a local before its setter is used;
		// the smoke starts off.
		ParticleSystem.EmissionModule Smoke = Agent.SmokeParticles.emission;
		Smoke.enabled = false;
		Agent.ForwardStiffness = Agent.SidewaysStuffness = 1;
		Agent.IsWantedPathTypeAI = true;
		// Its sweep sees the player and the traffic
		Agent.RayHitLayers = (1 << 8) | (1 << 10);
		// Two path points, 150 and 300 units ahead of the start along z.
		Agent.GeneratedPaths.Add(AIStart + new Vector3(0, 0, 150));
		Agent.GeneratedPaths.Add(AIStart + new Vector3(0, 0, 300));
		if (IsBike)
		{
			GameObject Rider = Go(N + "Rider", G.transform, new Vector3(0, 0.8f, 0));
			Rider.A<Animator>();
			AIBikeAnimation Anim = Rider.A<AIBikeAnimation>();
			Anim.SelfBike = G.transform;
			Anim.Player = Rider.transform;
			Anim.IKActive = true;
			// Unlike the player bike, the AI bike's IK points hang from the vehicle root, and it
			// has a pelvis rigidbody and an event point but no head.
			Anim.IKPoints = Ik(G.transform, N);
			GameObject Pelvis = Go(N + "Pelvis", Rider.transform);
			Anim.Pelvis = Pelvis.transform;
			Anim.PelvisRigidbody = Pelvis.A<Rigidbody>();
			Pelvis.A<BoxCollider>();
			Anim.EventPoint = Go(N + "EventPoint", G.transform).transform;
			Anim.CrashSound = Snd(Rider.transform, N + "Crash");
		}
		return Prefab(G);
	}

	static void Missions(MissionManager Mm, GameManager Gm)
	{
		GameObject Pickup = Go("Pickup");
		Pickup.A<SphereCollider>().isTrigger = true;
		CollectableHandler Collect = Pickup.A<CollectableHandler>();
		Collect.MovableObject = Go("PickupModel", Pickup.transform).transform;
		Collect.BeamParticle = Go("PickupBeam", Pickup.transform).A<ParticleSystem>();
		// The beam colour is set through the main module struct, the same way as the AI smoke's
		// emission; the beam is yellow at 0.8 alpha.
		ParticleSystem.MainModule Beam = Collect.BeamParticle.main;
		Beam.startColor = new Color(1, 1, 0, 0.8f);
		Prefab(Pickup);
		GameObject Marker = Go("Destination");
		Marker.A<MeshRenderer>();
		Prefab(Marker);
		// The van serves escort and follow missions; the AI bike serves the takedown.
		GameObject Van = AI("AIVan", false), Moto = AI("AIBike", true);

		Transform Spawns = Go("Spawns").transform;
		// Both free-ride spawns sit at FreeSpawn, one per map.
		for (int m = 0; m < 2; m++) Gm.SpawnPositions.FreeplaySpawns.Add(Go("FreeSpawn" + m, Spawns, FreeSpawn).transform);
		// Order, Titles, Briefs and Objectives are aligned by mission type index k.
		MT[] Order = { MT.Collect, MT.DriveToDestination, MT.Escort, MT.FollowNear, MT.FollowFar, MT.FollowDestroy };
		string[] Titles = { "Evidence Sweep", "Rapid Response", "VIP Escort", "Tail Job", "Stakeout", "Takedown" };
		string[] Briefs = { "Collect all the [FFFF00]evidence[-] scattered around the area!", "Respond to the call! Get to the [FFFF00]marked location[-] fast!",
			"Escort the [FFFF00]VIP van[-] to its destination and stay close!", "Follow the [FFFF00]suspect[-] closely, don't lose them!",
			"Tail the [FFFF00]suspect[-] without being seen!", "Ram the [FFFF00]suspect's bike[-] until it stops!" };
		string[] Objectives = { "Evidence", "Destination", "Escort", "Suspect", "Spook meter", "Suspect health" };
		for (int m = 0; m < 2; m++)
		{
			ModeData Mode = new ModeData { ModeName = ModeNames[m] };
			SpawnModePositions Group = new SpawnModePositions();
			for (int i = 0; i < 24; i++)
			{
				// k cycles the six types, and i / 6 + 1 numbers the round: i = 7 is "Rapid
				// Response 2". Because 6 is even, i % 2 equals k % 2, so Collect, Escort and
				// FollowFar always use map 0 and the other types map 1.
				int k = i % 6;
				MT Type = Order[k];
				bool Follows = Type == MT.Escort || Type == MT.FollowNear || Type == MT.FollowFar || Type == MT.FollowDestroy;
				// Collect starts at (-100, 0, -100) and drive-to-destination at (-200, 0, 0).
				// Follow types start behind the AI: (100, 0, -30), or (100, 0, -90) for FollowFar.
				Vector3 Start = Type == MT.Collect ? new Vector3(-100, 0, -100) : Type == MT.DriveToDestination ? new Vector3(-200, 0, 0) : AIStart - new Vector3(0, 0, Type == MT.FollowFar ? 90 : 30);
				// Stars required are 0 for missions 0 to 9, 8 for 10 to 19 and 16 for 20 to 23.
				// Only follow types get an AI template: Moto for FollowDestroy and Van otherwise.
				// The destination lies 250 ahead, at (-200, 0, 250).
				MissionData D = new MissionData
				{
					MissionName = Titles[k] + " " + (i / 6 + 1), MapId = i % 2, MissionBrief = Briefs[k], ObjectiveBarText = Objectives[k],
					MiniBrief = Type == MT.FollowFar ? "[FFFF00]Keep your distance![-]\\nNot too close, not too far." : "", MissionType = Type,
					StarsRequired = i < 10 ? 0 : i < 20 ? 8 : 16, TimesForStarRewards = new[] { 90f, 45f }, TargetDamage = Type == MT.FollowDestroy ? 100 : 0,
					AIVehicleTemplate = !Follows ? null : Type == MT.FollowDestroy ? Moto : Van, AIVehicleColour = Type == MT.Escort ? Color.white : Color.red,
					TargetLocation = Type == MT.DriveToDestination ? Start + new Vector3(0, 0, 250) : Vector3.zero,
					DestinationMarker = Type == MT.DriveToDestination ? Marker : null
				};
				if (Type == MT.Collect)
				{
					D.ItemSpawnTemplate.Add(Pickup);
					// Three pickups at Start plus (-40, 1.5, 60), (0, 1.5, 120) and (40, 1.5,
					// 180), giving (-140, 1.5, -40), (-100, 1.5, 20) and (-60, 1.5, 80).
					for (int j = 0; j < 3; j++) D.ItemSpawnLocations.Add(Start + new Vector3(40 * (j - 1), 1.5f, 60 * (j + 1)));
				}
				if (Type == MT.DriveToDestination) D.ItemSpawnTemplate.Add(Marker);
				if (Type == MT.FollowNear) D.BlacklistedTrafficPrefabIds.Add(2);
				Mode.Missions.Add(D);
				// One spawn transform per mission, named Spawn{mode}_{index}. Its index in
				// MissionSpawn matches the mission's index in Mode.Missions.
				Group.MissionSpawn.Add(Go("Spawn" + m + "_" + i, Spawns, Start).transform);
			}
			// Modes and MissionSpawns are indexed alike by mode id.
			Mm.Modes.Add(Mode);
			Gm.SpawnPositions.MissionSpawns.Add(Group);
		}
	}

	static void Traffic(TrafficLaneManager Tl)
	{
		// Traffic checks against layer 8, where the player bikes sit.
		Tl.PlayerLayer = 1 << 8;
		foreach (string N in new[] { "CarA", "CarB", "Truck" })
		{
			GameObject Car = Go(N);
			Car.layer = 10;
			Car.A<Rigidbody>();
			Car.A<BoxCollider>();
			Car.A<MeshRenderer>();
			// Prefabs are added in the order CarA, CarB, Truck.
			Tl.TrafficPrefabs.Add(Prefab(Car));
		}
		// Each map is a grid of 8 x 5 waypoints (200 m apart), a lane along every row and every column.
		for (int m = 0; m < 2; m++)
		{
			TrafficLaneManager.TrafficMapData Map = new TrafficLaneManager.TrafficMapData();
			for (int r = 0; r < 5; r++)
				for (int c = 0; c < 8; c++) Map.Waypoints.Add(new Vector3(200 * c - 700 + 100 * m, 0, 200 * r - 400));
			// Row lanes run at speed 12: row 2 holds waypoints 16 to 23.
			for (int r = 0; r < 5; r++) Map.Lanes.Add(new TrafficLaneManager.TrafficLaneData { Speed = 12, WaypointIds = Enumerable.Range(r * 8, 8).ToList() });
			// Column lanes run at speed 8: column 3 holds waypoints 3, 11, 19, 27 and 35. Each map
			// has 13 lanes.
			for (int c = 0; c < 8; c++) Map.Lanes.Add(new TrafficLaneManager.TrafficLaneData { Speed = 8, WaypointIds = Enumerable.Range(0, 5).Select(r => r * 8 + c).ToList() });
			Tl.Maps.Add(Map);
		}
	}
	#endregion
}
