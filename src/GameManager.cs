/*
 * Runs the game's flow as a scene singleton: launch, entering and leaving levels, pausing, the
 * back key, store purchase callbacks and timed prompts. Start shows the menu and begins loading
 * the two map scenes additively. StartLevel chooses mission or freeplay, places the active vehicle
 * at its spawn, switches the map and runs the level-enter coroutine. That coroutine waits on
 * IsMapsReady, spawns traffic and then shows the control-select or ingame screen; CleanupLevel
 * undoes a level. Pause, backscreen and mute all go through guarded setters that remember the
 * state they replace, so each change must be undone by the matching call to restore it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;
using System;

public class GameManager : MonoBehaviour
{

    #region IMPORTANT
    /// <summary>
    /// Awake sets this only while it is still null, so the first GameManager to wake keeps the slot
    /// and later ones never replace it.
    /// </summary>
    public static GameManager Instance;

    public enum ControlMethods { Joystick, Tilt };

    [Tooltip("Main Audio Mixer")]
    public AudioMixer MainAudioMixer;

    [Tooltip("The selected input method (Joystick/Tilt)")]
    public ControlMethods SelectedControlMethod = ControlMethods.Joystick;

    /// <summary>
    /// Meant to change only through SetPausedState, so that the saved time scale and mute state
    /// stay matched to it.
    /// </summary>
    public bool IsPaused { get; set; }

    public bool IsMuted { get; set; }

    public bool InterstitialWanted { get; set; }

    public System.DateTime EpochStart { get; set; }

    /// <summary>
    /// Time.timeScale as it was when the game last went from unpaused to paused; unpausing writes
    /// it back.
    /// </summary>
    private float TimescaleBeforePause;
    /// <summary>
    /// IsMuted as it was at the moment of pausing; unpausing restores it, so a player who was
    /// already muted stays muted.
    /// </summary>
    private bool MutedStateBeforePause;

    [Tooltip("This will be activated in touch mode (Tilt or Joystick).")]
    public GameObject ButtonControlsContainer;

    [Tooltip("This will be activated when user select Tilt as input method.")]
    public GameObject TiltControlsContainer;

    [Tooltip("If true; Launches the input selection screen on every gameplay session.")]
    public bool AlwaysAskControlSelection = false;

    /// <summary>
    /// In this class it also skips the interstitial step in LevelEnterCoroutine.
    /// </summary>
    [Tooltip("Used by IAP manager to block google purchases")]
    public bool IsAndroidTVBuild = false;

    /// <summary>
    /// Compared against summed frame delta time in LevelEnterCoroutine; with the default of 3,
    /// polling stops once that sum passes 3 even if the ad is still loading.
    /// </summary>
    [Tooltip("Max seconds to wait for an interstitial to load before entering the level")]
    public float MaxInterstitialWaitTime = 3f;
    #endregion

    #region NGUI Specific Stuff
    [Tooltip("The main NGUI atlas.")]
    public UIAtlas NGUIMainAtlas;

    [Tooltip("The root NGUI UI widget")]
    public UIRoot NGUIUIRoot;

    [Tooltip("The NGUI UI camera; the one in the scene of the UI not 3D")]
    public Camera NGUIUICamera;
    #endregion

    /// <summary>
    /// Active state of ControllerInputToggleObjects[0] as captured in Awake; both UI-mode setters
    /// compare element 2 against it to decide whether a switch is needed.
    /// </summary>
    private bool TouchModeFirstObjActive;
    /// <summary>
    /// Activates every toggle object except index 9, then re-applies the saved control method so
    /// the matching touch container is shown. Returns at once for an empty list, or when element
    /// 2's active state already equals the value captured from element 0.
    /// </summary>
    public void SetTouchUIMode()
    {

        if (ControllerInputToggleObjects.Count <= 0)
            return;

        if (ControllerInputToggleObjects[2].activeSelf == TouchModeFirstObjActive)
            return;

        for (int ObjIDX = 0; ObjIDX < ControllerInputToggleObjects.Count; ObjIDX++)
        {
            // Index 9 is the one object switched the opposite way to all the others.
            ControllerInputToggleObjects[ObjIDX].SetActive(ObjIDX == 9 ? false : true);
        }


        SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);
    }

    /// <summary>
    /// Mirror of SetTouchUIMode: only index 9 ends up active and every other toggle object is
    /// deactivated. It returns early for an empty list, or when element 2's state differs from the
    /// captured value.
    /// </summary>
    public void SetControllerUIMode()
    {

        if (ControllerInputToggleObjects.Count <= 0)
            return;

        if (ControllerInputToggleObjects[2].activeSelf != TouchModeFirstObjActive)
            return;

        for (int ObjIDX = 0; ObjIDX < ControllerInputToggleObjects.Count; ObjIDX++)
        {
            ControllerInputToggleObjects[ObjIDX].SetActive(ObjIDX == 9);
        }

    }

    void Awake()
    {
        // Setting Instance first lets the rest of the scene reach this object through the static
        // field.
        Instance = Instance == null ? this : Instance;
        // Keeps the screen awake, keeps the game running while it lacks focus and caps rendering
        // at 45 frames per second.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        Application.targetFrameRate = 45;
        EpochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc); // Used for Unix TimeStamps

        // Indexing [0] on an empty list would throw; with no objects the UI-mode setters also
        // return before touching the list.
        if (ControllerInputToggleObjects.Count > 0)
        {
            TouchModeFirstObjActive = ControllerInputToggleObjects[0].activeSelf;
        }

    }

    #region Maps Stuff

    [Tooltip("This is used for switching between maps on the fly, stored here too for faster access.")]
    public List<GameObject> MapObjects = new List<GameObject>();

    [Tooltip("Defines where enemies can spawn across levels and where the player spawns (Mission & Freeplay)")]
    public SpawnPositions SpawnPositions = new SpawnPositions();

    [Tooltip("Used when changing maps so this can get disabled too, if they stay active they'll intercept clicks and totally break the game")]
    public List<GameObject> ControllerInputToggleObjects = new List<GameObject>();

    /// <summary>
    /// Editor context-menu action that snaps active freeplay and mission spawns onto the collider
    /// beneath them. Each ray starts 5 units above the spawn along world up and runs up to 50 units
    /// along the spawn's own down axis. Inactive spawns are skipped, and a spawn whose ray hits
    /// nothing keeps its position. Example: an upright spawn at height 3 over ground at height 0
    /// casts from height 8 and is moved to 0.
    /// </summary>
    [ContextMenu("Align Active Spawn Zones With Ground")]
    public void AlignSpawnZonesWithGround()
    {
        for (int SpawnIDX = 0; SpawnIDX < SpawnPositions.FreeplaySpawns.Count; SpawnIDX++)
        {
            if (SpawnPositions.FreeplaySpawns[SpawnIDX].gameObject.activeSelf == true)
            {
                RaycastHit GroundHit = new RaycastHit();
                if (Physics.Raycast(SpawnPositions.FreeplaySpawns[SpawnIDX].position + (Vector3.up * 5f), -SpawnPositions.FreeplaySpawns[SpawnIDX].up, out GroundHit, 50f))
                {
                    SpawnPositions.FreeplaySpawns[SpawnIDX].position = GroundHit.point;
                }
            }

        }

        // Mission spawns are a list of lists, one inner list per mode, and they are aligned with
        // the same ray rule.
        for (int OuterIDX = 0; OuterIDX < SpawnPositions.MissionSpawns.Count; OuterIDX++)
        {
            for (int InnerIDX = 0; InnerIDX < SpawnPositions.MissionSpawns[OuterIDX].MissionSpawn.Count; InnerIDX++)
            {
                if (SpawnPositions.MissionSpawns[OuterIDX].MissionSpawn[InnerIDX].gameObject.activeSelf == true)
                {
                    RaycastHit GroundHit = new RaycastHit();
                    if (Physics.Raycast(SpawnPositions.MissionSpawns[OuterIDX].MissionSpawn[InnerIDX].position + (Vector3.up * 5f), -SpawnPositions.MissionSpawns[OuterIDX].MissionSpawn[InnerIDX].up, out GroundHit, 50f))
                    {
                        SpawnPositions.MissionSpawns[OuterIDX].MissionSpawn[InnerIDX].position = GroundHit.point;
                    }
                }

            }
        }
    }
    #endregion

    #region OnEnable & OnDisable

    /// <summary>
    /// Subscribes to the three store events while enabled; OnDisable removes the same handlers, so
    /// a disabled manager receives no callbacks.
    /// </summary>
    void OnEnable()
    {
        GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
    }

    void OnDisable()
    {
        GoogleIABAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed -= OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
    }
    #endregion

    #region Purchase Complete, Fail & Cancel Events
    /// <summary>
    /// Maps the receipt's sku to a vehicle index. Only an index above zero counts as a vehicle: it
    /// is unlocked, flagged as purchased, timestamped and saved, then a sound plays and bike select
    /// opens. Any other index shows an error popup and logs the charge. In both cases the purchase
    /// counter rises, ads are disabled and the has-purchased flag is saved, so Start turns ads off
    /// on later launches too.
    /// </summary>
    public void OnPurchaseCompleted(GoogleIABReceipt Receipt)
    {
        IABInventory UnlockedItem = IAB_Manager.Instance.GetItem(Receipt.sku);
        int VIndice = VehicleManager.Instance.GetVehicleIDFromProductID(Receipt.sku);

        if (VIndice > 0)
        {
            string BikeName = VehicleManager.Instance.Vehicles[VIndice].BikeName;

            MessagePopupManager.Instance.ShowMessage("Purchase Complete!", "Thanks for your purchase! [FFFF00]" + BikeName + "[-] is now unlocked!");
            VehicleManager.Instance.Vehicles[VIndice].IsUnlocked = true;
            SaveDataManager.Instance.PlayerVehicleData[VIndice].WasVehiclePurchased = true;
            // Whole seconds since EpochStart; for example 90.7 seconds would be stored as 90,
            // because the int cast drops the fraction.
            SaveDataManager.Instance.PlayerVehicleData[VIndice].UnlockTimestamp = (int)(DateTime.UtcNow - EpochStart).TotalSeconds;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);

            SoundManager.Instance.PlaySound(SoundManager.SoundList.BikeUnlock, 1f, 1f);
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);

            GoogleAnalytics.Instance.LogEvent("Bike Purchases", "Success", VIndice + " (" + Receipt.sku + ")");

        }
        else
        {

            MessagePopupManager.Instance.ShowMessage("Invalid Purchase!", "Something went wrong and the item you purchased does not exist! Please request a refund via Google Play!");
            SoundManager.Instance.PlaySound(SoundManager.SoundList.ErrorSelect, 1f, 1f);

            GoogleAnalytics.Instance.LogEvent("Bike Purchases", "Error (User was charged)", VIndice + " (" + Receipt.sku + ")");


        }

        // Counted in both branches; CloseBikeSelectAction reports this count and then resets it to
        // zero.
        TotalBikesPurchased += 1;

        DisableAds();

        SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

    }

    /// <summary>
    /// Hides and destroys the banner, cancels any pending interstitial and sets EnableAdMob to
    /// false. Called after every completed purchase and from Start when a purchase was saved
    /// earlier.
    /// </summary>
    public void DisableAds()
    {
        AdMob_Manager.Instance.HideBanner(false);
        AdMob_Manager.Instance.DestroyBanner();
        AdMob_Manager.Instance.CancelInterstitial();
        AdMob_Manager.Instance.EnableAdMob = false;
    }

    /// <summary>
    /// A failure shows the store's error text to the player and logs it; a cancellation, below, is
    /// only logged.
    /// </summary>
    public void OnPurchaseFailed(string ProductID, string Error)
    {


        MessagePopupManager.Instance.ShowMessage("Purchase Failed!", Error);
        GoogleAnalytics.Instance.LogEvent("Bike Purchases", "Error (Not charged)", Error);
    }

    public void OnPurchaseCancelled(string ProductID)
    {

        GoogleAnalytics.Instance.LogEvent("Bike Purchases", "Cancelled", ProductID);

    }
    #endregion

    #region Start() MAIN
    /// <summary>
    /// Shows the menu, applies the saved control method and turns ads off for past buyers. It then
    /// starts the map loading that sets IsMapsReady; until that finishes, SetMap and level entry
    /// keep waiting.
    /// </summary>
    void Start()
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
        SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);

        if (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
            DisableAds();

        StartCoroutine(LoadMaps());

        // This event is logged on every launch until the player has opened bike select once.
        if (SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect == false)
            GoogleAnalytics.Instance.LogEvent("Bike Select First Visit", "Launched App");

    }

    #endregion

    #region Control Methods

    /// <summary>
    /// Stores the method and, only while no controller is active, shows exactly one of the two
    /// touch containers; any value other than Tilt falls through to the joystick layout. The
    /// control-select screen is hidden in every case, so choosing a method also dismisses that
    /// screen.
    /// </summary>
    public void SetControlMethod(ControlMethods InMethod)
    {
        SelectedControlMethod = InMethod;
        if (InputManager.Instance.IsControllerActive == false)
        {
            switch (SelectedControlMethod)
            {
                case ControlMethods.Joystick:
                default:
                    ButtonControlsContainer.SetActive(true);
                    TiltControlsContainer.SetActive(false);
                    break;

                case ControlMethods.Tilt:
                    ButtonControlsContainer.SetActive(false);
                    TiltControlsContainer.SetActive(true);
                    break;
            }
        }
        ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.ControlSelect);
    }
    #endregion

    #region Bike Select Info

    /// <summary>
    /// Set only by the bike prompt's yes-callback; it decides which analytics event
    /// CloseBikeSelectAction sends and is cleared there.
    /// </summary>
    public bool IsTrackingNextBikeSelectActions { get; set; }
    /// <summary>
    /// Counters for one bike-select visit, reported and zeroed together when the screen closes.
    /// </summary>
    public int TotalBrowsedBikes { get; set; }
    public int TotalBikePurchaseAttempts { get; set; }
    public int TotalBikesPurchased { get; set; }

    /// <summary>
    /// Yes-callback of the play-time bike prompt: it marks the visit as prompted, opens bike
    /// select, keeps the game paused and swaps menu music for shop music.
    /// </summary>
    public void GoBikeSelectAfterAsked()
    {
        GoogleAnalytics.Instance.LogEvent("Bike Select Prompt", "Selected Yes");

        IsTrackingNextBikeSelectActions = true;
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);

        Instance.SetPausedState(true);
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MenuMusic);
        SoundManager.Instance.FadeInAudio(SoundManager.SoundList.ShopMusic, 1f, 1f, true);
    }

    /// <summary>
    /// Declining only unpauses; the prompt flag was already saved, so the question is not asked
    /// again.
    /// </summary>
    public void NoBikeSelectAfterAsked()
    {
        GoogleAnalytics.Instance.LogEvent("Bike Select Prompt", "Selected No");

        Instance.SetPausedState(false);
    }

    /// <summary>
    /// Leaves the running freeroam level. CleanupLevel also unpauses and clears vehicles and
    /// traffic, and only then are the menu camera and the mission-select screen set, with mission
    /// mode 1.
    /// </summary>
    public void GoMissionSelectAfterAsked()
    {
        GoogleAnalytics.Instance.LogEvent("Mission Select Prompt", "Selected Yes");

        Instance.CleanupLevel();

        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
        ScreenManager.Instance.SetMissionMode(1);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.MissionSelect);
    }

    public void NoMissionSelectAfterAsked()
    {
        GoogleAnalytics.Instance.LogEvent("Mission Select Prompt", "Selected No");

        Instance.SetPausedState(false);
    }
    #endregion

    #region Update() MAIN
    /// <summary>
    /// Grows by scaled delta time only while ingame, so it stands still while the game is paused;
    /// LevelEnterCoroutine resets it to zero.
    /// </summary>
    public float TimeSinceLevelEnter { get; set; }

    void Update()
    {
        // Unscaled time is used, so paused time still counts toward total play time.
        SaveDataManager.Instance.PlayerAnalytics.TotalPlayTime += Time.unscaledDeltaTime;

        if (ScreenManager.Instance.IsIngame() == true)
        {
            TimeSinceLevelEnter += Time.deltaTime;
            // Also unscaled, so this total keeps rising for as long as IsIngame reports true,
            // paused or not.
            SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime += Time.unscaledDeltaTime;

            // MINUTES * 60 = * SECONDS;
            if (SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect == false &&
            SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect == false &&
            SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime >= 60f * 12f)
            {

                // Reached once the saved ingame total hits 60 × 12 = 720 seconds, with bike select
                // never opened and no earlier prompt. Pausing first freezes play behind the popup,
                // and saving the flag at once stops the prompt from firing again on later frames
                // or launches.
                Instance.SetPausedState(true);

                MessagePopupManager.Instance.ShowMessage("There's more bikes to try!", "Want to go to the bike selection to change bike?\n\nAs a bonus if you also choose to buy [FFFF00]any bike[-]; ads and refueling will be removed forever too!", GoBikeSelectAfterAsked, NoBikeSelectAfterAsked, "Yes show bikes!", "No thanks");

                SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

            }

            // MINUTES * 60 = * SECOND
            if (MissionManager.Instance.HasAttemptedAnyMissions() == false &&
            SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutMissions == false &&
            SaveDataManager.Instance.PlayerAnalytics.TotalIngamePlayTime >= 60f * 8f)
            {

                // Same pattern for missions at 60 × 8 = 480 seconds of ingame time, and only if no
                // mission has ever been attempted.
                Instance.SetPausedState(true);

                MessagePopupManager.Instance.ShowMessage("Ready for a challenge?", "You're currently playing freeroam, do you want to play some missions?", GoMissionSelectAfterAsked, NoMissionSelectAfterAsked, "Yes show missions!", "No, stay in freeroam");

                SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutMissions = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

            }

        }

        // The back key is checked in order of priority: bike select closes first, then an unpaused
        // game opens the pause screen, and in any other case the backscreen toggles. So the
        // backscreen opens from menus or on top of the pause screen.
        if (InputManager.Instance.GetBackscreenKey() == true)
        {
            JarLoader.DoHapticFeedback(1);
            if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.BikeSelect) == true)
            {
                CloseBikeSelectAction();
            }
            else if (ScreenManager.Instance.IsIngame() == true && IsPaused == false)
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
                SetPausedState(true);
            }
            else
            {
                ToggleBackscreen();
            }
        }

        // Controller shortcuts work only during play: the top button cycles the camera angle and
        // the right button selects the next siren.
        if (InputManager.Instance.IsControllerActive == true && ScreenManager.Instance.IsIngame() == true)
        {

            if (InputManager.Instance.GetTopButton() == true)
            {
                CameraManager.Instance.NextCameraAngle();
            }

            if (InputManager.Instance.GetRightButton() == true)
            {
                VehicleManager.Instance.NextSiren();
            }
        }
    }

    /// <summary>
    /// Returns to play, unpaused, if a level is running; otherwise it goes to level select with
    /// menu music. It then logs the visit's counters under the prompt event or the general event
    /// and zeroes them, so the next visit starts from zero.
    /// </summary>
    public void CloseBikeSelectAction()
    {

        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.ShopMusic);

        if (ScreenManager.Instance.IsIngame() == true)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
            Instance.SetPausedState(false);
        }
        else
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.LevelSelect);
            SoundManager.Instance.FadeInAudio(SoundManager.SoundList.MenuMusic, 1f, 1f, true);
        }

        SoundManager.Instance.PlaySound(SoundManager.SoundList.CancelSelect, 1f, 0.75f);

        if (Instance.IsTrackingNextBikeSelectActions == true)
        {

            GoogleAnalytics.Instance.LogEvent("Bike Select Prompt", "BROWSED[" + Instance.TotalBrowsedBikes + "] EQUIPPED_ID[NONE] PURCHASE_ATTEMPTS[" + Instance.TotalBikePurchaseAttempts + "] SUCCESSFUL_PURCHASES[" + Instance.TotalBikesPurchased + "]");

        }
        else
        {

            GoogleAnalytics.Instance.LogEvent("Bike Select Any", "Total Bike Select Views: " + SaveDataManager.Instance.PlayerAnalytics.TotalBikeSelectViews, "BROWSED[" + Instance.TotalBrowsedBikes + "] EQUIPPED_ID[NONE] PURCHASE_ATTEMPTS[" + Instance.TotalBikePurchaseAttempts + "] SUCCESSFUL_PURCHASES[" + Instance.TotalBikesPurchased + "]");
        }

        Instance.IsTrackingNextBikeSelectActions = false;
        Instance.TotalBrowsedBikes = 0;
        Instance.TotalBikePurchaseAttempts = 0;
        Instance.TotalBikesPurchased = 0;

    }
    #endregion

    #region Session Analytics

    public int AnalyticsTotalRefuels { get; set; }
    public int AnalyticsTotalInterstitialImpressions { get; set; }
    public int AnalyticsTotalBannerImpressions { get; set; }

    /// <summary>
    /// Sends four events that share the refuel count as their action and differ only in the label:
    /// interstitial impressions, banner impressions, session miles and total miles.
    /// </summary>
    void OnApplicationQuit()
    {

        GoogleAnalytics.Instance.LogEvent("Session Exit Stats", AnalyticsTotalRefuels + " Refuels", AnalyticsTotalInterstitialImpressions.ToString() + " Interstitial Impressions");
        GoogleAnalytics.Instance.LogEvent("Session Exit Stats", AnalyticsTotalRefuels + " Refuels", AnalyticsTotalBannerImpressions.ToString() + " Banner Impressions");
        GoogleAnalytics.Instance.LogEvent("Session Exit Stats", AnalyticsTotalRefuels + " Refuels", VehicleManager.Instance.TotalDriveDistanceSession.ToString() + " Miles Driven (Session)");
        GoogleAnalytics.Instance.LogEvent("Session Exit Stats", AnalyticsTotalRefuels + " Refuels", VehicleManager.Instance.TotalDriveDistance.ToString() + " Miles Driven (Total)");

    }
    #endregion

    #region Enter Level Stuff
    /// <summary>
    /// Mission entry. The mission must be made active before GetMissionData can supply its map id.
    /// The vehicle is placed at MissionSpawns[ModeId].MissionSpawn[MissionId], which must exist,
    /// and InterstitialWanted asks level entry to try for an ad.
    /// </summary>
    public void StartLevel(int ModeId, int MissionId)
    {

        InterstitialWanted = true;

        VehicleManager.Instance.LoadSavedVehicleSelection();

        MissionManager.Instance.IsActiveFreeplay = false;

        MissionManager.Instance.HideMissionBrief(true);
        MissionManager.Instance.HideArrow(true);
        MissionManager.Instance.HideObjectiveMeter(true);

        MissionManager.Instance.SetActiveMission(ModeId, MissionId);
        // SetMap records ActiveMapID before its first yield, so the traffic step in
        // LevelEnterCoroutine sees the new id even while the maps are still loading.
        StartCoroutine(SetMap(MissionManager.Instance.GetMissionData().MapId));

        VehicleManager.Instance.GetActiveVehicle().Container.transform.position = SpawnPositions.MissionSpawns[ModeId].MissionSpawn[MissionId].position;
        VehicleManager.Instance.GetActiveVehicle().Container.transform.rotation = SpawnPositions.MissionSpawns[ModeId].MissionSpawn[MissionId].rotation;

        FuelManager.Instance.ResetFuel();
        EnterGame();

    }

    /// <summary>
    /// Freeplay entry. The spawn is taken from FreeplaySpawns by map id, so that list needs one
    /// entry per map. The MissionManager hide calls get false here, where the mission overload
    /// passes true.
    /// </summary>
    public void StartLevel(int MapId)
    {

        InterstitialWanted = true;

        VehicleManager.Instance.LoadSavedVehicleSelection();

        MissionManager.Instance.IsActiveFreeplay = true;

        MissionManager.Instance.HideMissionBrief(false);
        MissionManager.Instance.HideArrow(false);
        MissionManager.Instance.HideObjectiveMeter(false);

        StartCoroutine(SetMap(MapId));

        VehicleManager.Instance.GetActiveVehicle().Container.transform.position = SpawnPositions.FreeplaySpawns[MapId].position;
        VehicleManager.Instance.GetActiveVehicle().Container.transform.rotation = SpawnPositions.FreeplaySpawns[MapId].rotation;

        FuelManager.Instance.ResetFuel();
        EnterGame();

    }
    #endregion

    #region Load Maps
    public bool IsMapsReady { get; set; }
    /// <summary>
    /// Loads scenes "Map0" and "Map1" additively, one after the other, yielding each frame until
    /// each is done. It then activates the first map object and sets IsMapsReady, the flag that
    /// SetMap and LevelEnterCoroutine wait on.
    /// </summary>
    public IEnumerator LoadMaps()
    {

        yield return null;

        for (int MapIDX = 0; MapIDX < 2; MapIDX++)
        {
            AsyncOperation SceneLoad = SceneManager.LoadSceneAsync("Map" + MapIDX, LoadSceneMode.Additive);

            while (SceneLoad.isDone == false)
            {
                yield return null;
            }
        }

        yield return null;

        MapObjects[0].SetActive(true);

        yield return null;

        IsMapsReady = true;

    }
    #endregion

    #region Set Map
    public int ActiveMapID { get; set; }

    /// <summary>
    /// Waits for the maps, deactivates every map object, then a frame later activates only the
    /// chosen one and, another frame later, points the traffic lanes at it. MapID must be a valid
    /// index into MapObjects.
    /// </summary>
    public IEnumerator SetMap(int MapID)
    {
        ActiveMapID = MapID;

        while (IsMapsReady == false)
        {
            yield return null;
        }

        foreach (GameObject Map in MapObjects)
        {
            Map.SetActive(false);
        }

        yield return null;

        MapObjects[MapID].SetActive(true);

        yield return null;

        TrafficLaneManager.Instance.SetActiveMap(MapID);

    }
    #endregion

    #region EnterGame
    public void EnterGame()
    {
        StartCoroutine(LevelEnterCoroutine());
    }

    /// <summary>
    /// Takes the player from the loading screen into play. Its short pauses use realtime waits, so
    /// they still finish if the time scale is zero.
    /// </summary>
    IEnumerator LevelEnterCoroutine()
    {

        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Loading);

        yield return new WaitForSecondsRealtime(0.5f);

        // The ad step is skipped for TV builds and whenever no interstitial was requested. The
        // loop polls until the ad is ready, loading stops or the summed wait passes
        // MaxInterstitialWaitTime.
        if (InterstitialWanted == true && IsAndroidTVBuild == false)
        {
            AdMob_Manager.Instance.LoadInterstitial(true, false);

            float TotalWaitTime = 0;
            while (AdMob_Manager.Instance.IntIsReady == false && AdMob_Manager.Instance.IntIsLoading == true && TotalWaitTime <= MaxInterstitialWaitTime)
            {

                TotalWaitTime += Time.deltaTime;
                yield return null;
            }

            // Skipped only when the wait timed out with the ad still loading and still wanted
            // visible; otherwise, after a frame and half a second, fuel is set to its minimum.
            if (AdMob_Manager.Instance.IntIsReady == true || AdMob_Manager.Instance.IntWantedVisible == false || AdMob_Manager.Instance.IntIsLoading == false)
            {
                yield return null;
                yield return new WaitForSecondsRealtime(0.5f);
                FuelManager.Instance.SetMinFuel();
            }

        }
        else
        {

            yield return new WaitForSecondsRealtime(0.5f);

        }

        // Reached in every branch, whatever ended the wait above.
        AdMob_Manager.Instance.CancelInterstitial();

        for (int WaitIDX = 0; WaitIDX < 10; WaitIDX++)
        {
            yield return null;
        }

        TimeSinceLevelEnter = 0;

        // The vehicle is enabled only after the map scenes exist, even when ad handling finished
        // first.
        while (IsMapsReady == false)
        {
            yield return null;
        }

        VehicleManager.Instance.GetActiveVehicle().Container.SetActive(true);
        VehicleManager.Instance.SaveDriveDistance();

        AccelerometerManager.Instance.SetCalibrationAngle();

        CameraManager.Instance.SetFollowTarget(VehicleManager.Instance.GetActiveVehicle().Camera3rdPersonTransform);
        // The camera's velocity override uses the bike's forward direction; the last step of this
        // coroutine lifts it.
        CameraManager.Instance.EnableOverrideVelocity(VehicleManager.Instance.GetActiveVehicle().BikeScript.transform.forward);

        yield return null;

        if (MissionManager.Instance.IsActiveFreeplay == false)
        {
            MissionManager.Instance.ShowMissionBrief(MissionManager.Instance.GetMissionData().MissionBrief);
            MissionManager.Instance.ShowArrow();
            MissionManager.Instance.ShowObjectiveMeter();
            MissionManager.Instance.OnMissionStart();
        }

        yield return null;

        foreach (UnfreezeManager Props in FindObjectsOfType<UnfreezeManager>()) Props.ShowAllPhysicalObjects();

        // Fills the map with traffic: 100 AI vehicles on map 0 and 300 on map 1, and none for any
        // other id. It yields every 20 spawn attempts to spread the work over frames; for example,
        // 300 vehicles that each spawn on the first try take 15 frames. Each loop only stops once
        // the vehicle count reaches its target.
        int TotalSpawnAttempts = 0;
        switch (ActiveMapID)
        {
            case 0:
                while (TrafficLaneManager.Instance.TotalAIVehicles < 100)
                {
                    TrafficLaneManager.Instance.SpawnRandomTrafficVehicle();

                    TotalSpawnAttempts += 1;
                    if (TotalSpawnAttempts > 0 && TotalSpawnAttempts % 20 == 0)
                        yield return null;
                }
                break;
            case 1:
                while (TrafficLaneManager.Instance.TotalAIVehicles < 300)
                {
                    TrafficLaneManager.Instance.SpawnRandomTrafficVehicle();

                    TotalSpawnAttempts += 1;
                    if (TotalSpawnAttempts > 0 && TotalSpawnAttempts % 20 == 0)
                        yield return null;
                }
                break;
        }

        yield return null;

        yield return null;

        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Ingame);

        // With AlwaysAskControlSelection off, the control screen appears paused only until
        // controls have been chosen once. With it on, the screen appears on every entry unless a
        // controller is active.
        if (AlwaysAskControlSelection == false)
        {
            if (SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls == false)
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelect);
                SetPausedState(true);
            }
            else
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                SetPausedState(false);
            }
        }
        else if (InputManager.Instance.IsControllerActive == false)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelect);
            SetPausedState(true);
        }
        else
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
            SetPausedState(false);
        }

        // A scaled wait: while paused on control select it does not advance, so the velocity
        // override lasts until one second of real play has passed.
        yield return new WaitForSeconds(1f);

        CameraManager.Instance.DisableOverrideVelocity();

    }
    #endregion

    #region IngameBikeSelect Flash overlay
    //flashy flashing light flashflash

    public UITweener BikeSelectFlash;

    /// <summary>
    /// Turning the flash off rewinds the tween, disables it and forces the widget back to white, so
    /// it does not stay on a mid-tween colour.
    /// </summary>
    public void SetIngameBikeSelectFlashState(bool IsFlashing)
    {
        if (IsFlashing == true)
        {

            BikeSelectFlash.PlayForward();

        }
        else
        {

            BikeSelectFlash.ResetToBeginning();
            BikeSelectFlash.enabled = false;
            BikeSelectFlash.GetComponent<UIWidget>().color = Color.white;
        }
    }
    #endregion

    #region Cleanup & Exit ingame
    /// <summary>
    /// Unpauses first, so the time scale and sound come back. Every vehicle, not only the active
    /// one, has its motion cleared, is respawned and hidden. The mission end is checked before the
    /// freeplay flag is cleared, since clearing it first would lose that check.
    /// </summary>
    public void CleanupLevel()
    {
        SetPausedState(false);
        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);

        for (int CleanupIDX = 0; CleanupIDX < VehicleManager.Instance.Vehicles.Count; CleanupIDX++)
        {
            Rigidbody SelfRB = VehicleManager.Instance.Vehicles[CleanupIDX].SelfRigidbody;

            SelfRB.velocity = Vector3.zero;
            SelfRB.angularVelocity = Vector3.zero;
            SelfRB.drag = 0;

            VehicleManager.Instance.Vehicles[CleanupIDX].BikeScript.SelfBikeAnimation.Respawn();

            VehicleManager.Instance.Vehicles[CleanupIDX].Container.SetActive(false);
        }

        VehicleManager.Instance.SaveDriveDistance();

        if (MissionManager.Instance.IsActiveFreeplay == false)
        {
            MissionManager.Instance.OnMissionEnd();
        }

        MissionManager.Instance.IsActiveFreeplay = false;
        MissionManager.Instance.IsActiveInMission = false;

        TrafficLaneManager.Instance.DespawnAllTraffic();
        foreach (UnfreezeManager Props in FindObjectsOfType<UnfreezeManager>()) Props.HideAllPhysicalObjects();

        if (Joystick_NGUI.Instance != null)
        {
            Joystick_NGUI.Instance.ResetPosition();
        }

        if (InputManager.Instance != null)
        {

            // Zeroing the touch axes keeps input held at exit from carrying into the next level.
            InputManager.Instance.SetAxis("Vertical_TouchInput", 0);
            InputManager.Instance.SetAxis("Lean_TouchInput", 0);
            InputManager.Instance.SetAxis("Horizontal_TouchInput", 0);
            InputManager.Instance.SetAxis("Acceleration", 0);

        }

    }

    public void GoLevelSelect()
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.LevelSelect);
    }

    public void GoLevelSelect5Fails()
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.LevelSelect);
        // Logs which mode and mission the player gave up on.
        GoogleAnalytics.Instance.LogEvent("5 Level Fails", "Yes Selected", "Mode " + MissionManager.Instance.ActiveModeId + ", Mission " + MissionManager.Instance.ActiveMissionId);
    }

    public void GoMissionSelect()
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.MissionSelect);
    }

    /// <summary>
    /// Inside a mission, destruction fails the mission with a message and logs the reason; in
    /// freeplay the vehicle is only flipped.
    /// </summary>
    public void CarDestroyed()
    {

        if (MissionManager.Instance.IsActiveInMission == true)
        {
            MissionManager.Instance.OnMissionFailed(false, "[b][FF0000]Mission failed![-][/b]\n\nYou destroyed your bike! Keep out of the water next time..");
            GoogleAnalytics.Instance.LogEvent("Mission Fail Reasons", "Mode: " + MissionManager.Instance.ActiveModeId + ", Level: " + MissionManager.Instance.ActiveMissionId, "Fell into water");
        }
        else
        {
            VehicleManager.Instance.FlipVehicle();
        }
    }
    #endregion

    #region Seamless Teleports
    /// <summary>
    /// Moves whichever vehicle script is present, car before bike, by the offset and shifts the
    /// camera by the same amount, so their relative positions do not change.
    /// </summary>
    public void SeamlessTeleport(Vector3 MovementAmount)
    {

        VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();
        if (ActiveVehicle.CarScript != null)
        {
            ActiveVehicle.CarScript.transform.position += MovementAmount;
        }
        else if (ActiveVehicle.BikeScript != null)
        {
            ActiveVehicle.BikeScript.transform.position += MovementAmount;
        }

        CameraManager.Instance.SeamlessTeleport(MovementAmount);

    }
    #endregion

    #region Backscreen & Pause
    public bool IsBackscreenOpen { get; set; }
    public bool WasPausedBeforeBackscreen { get; set; }

    public void ToggleBackscreen()
    {
        SetBackscreenState(!IsBackscreenOpen);
    }

    /// <summary>
    /// Example: opening over the pause screen saves true in WasPausedBeforeBackscreen; closing then
    /// calls SetPausedState(true), which returns early, so the game stays paused with its original
    /// saved time scale.
    /// </summary>
    public void SetBackscreenState(bool BackscreenState)
    {
        if (IsBackscreenOpen == BackscreenState) { return; } // prevent double timescale or mute

        IsBackscreenOpen = BackscreenState;
        if (IsBackscreenOpen == true)
        {
            WasPausedBeforeBackscreen = IsPaused;
            SetPausedState(true);
            // Opening resets the main banners and closing resets the backscreen banners.
            IAS_Manager.Instance.ResetMainBanners();
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Backscreen, false);
        }
        else
        {
            SetPausedState(WasPausedBeforeBackscreen);
            IAS_Manager.Instance.ResetBackscreenBanners();
            ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.Backscreen);
        }
    }

    public void TogglePausedState()
    {
        SetPausedState(!IsPaused);
    }

    /// <summary>
    /// Example: pausing at time scale 1 with sound on stores 1 and false, mutes and sets the scale
    /// to 0; unpausing unmutes and restores 1. Without the guard, a second pause would overwrite
    /// the stored 1 with 0, and unpausing would leave the game frozen.
    /// </summary>
    public void SetPausedState(bool PauseState)
    {
        if (IsPaused == PauseState) { return; } // prevent double timescale or mute

        IsPaused = PauseState;
        if (PauseState == true)
        {
            MutedStateBeforePause = IsMuted;
            TimescaleBeforePause = Time.timeScale;
            SetMutedState(true);
            Time.timeScale = 0;
        }
        else
        {
            SetMutedState(MutedStateBeforePause);
            Time.timeScale = TimescaleBeforePause;
        }
    }

    /// <summary>
    /// The guard means TempMuteSound and TempUnmuteSound run only on a real change of state.
    /// </summary>
    public void SetMutedState(bool MutedState)
    {
        if (IsMuted == MutedState) { return; } // prevent double timescale or mute

        IsMuted = MutedState;

        if (MutedState == true)
        {
            SoundManager.Instance.TempMuteSound();
        }
        else
        {
            SoundManager.Instance.TempUnmuteSound();
        }
    }
    #endregion

    #region Special Buttons
    [Tooltip("The developer id url")]
    public string MoreGamesURL = "https://play.google.com/store/apps/developer?id=Example+Developer";

    /// <summary>
    /// Logs the press before handing the link to the operating system.
    /// </summary>
    public void OpenMoreGamesLink()
    {
        GoogleAnalytics.Instance.LogEvent("Special Buttons", "More Games");
        Application.OpenURL(MoreGamesURL);
    }

    public void OpenRateLink()
    {
        GoogleAnalytics.Instance.LogEvent("Special Buttons", "Rate App");
        // The store page address is built from the app's own identifier.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }
    #endregion

}
