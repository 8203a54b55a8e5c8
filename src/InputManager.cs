using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton that reads controllers, keyboard and touch-set axes through one interface, and
/// switches the UI between touch and controller mode.
/// </summary>
public class InputManager : MonoBehaviour {

    public static InputManager Instance;

    private bool HasGaveControllerWarning = false;

    public List<InputData> InputExtra = new List<InputData>();
    public bool IsControllerAvailable { get; set; }
    public bool IsControllerActive { get; set; }

    private bool DebugKeyboardConnected = false;
    private List<ControllerData> ConnectedControllers = new List<ControllerData>();
    public ControllerData MainController { get; set; }

    public List<ButtonMapping> ButtonMap = new List<ButtonMapping>();

    /// <summary>
    /// Previous-frame results used by the menu getters so they report only changes.
    /// </summary>
    private float LastMenuNavigation = 0;
    private bool LastMenuConfirm = false;
    private bool LastBackscreenKey = false;
    private bool LastTopButton = false;
    private bool LastRightButton = false;

    /// <summary>
    /// Maps a button RefName to its value for the current frame, so several getters asking for the
    /// same button read the devices once. Update clears it, so values cached earlier in the frame
    /// by scripts updating before this one are read again afterwards.
    /// </summary>
    private Dictionary<string, float> ControllerInputCache = new Dictionary<string, float>();

    #region Init and checks methods.
    void Awake() {
        // Assign the current InputManager to the static variable for easy reference
        Instance = (Instance == null) ? this : Instance;
    }

    private string[] GetConnectedJoystickNames( ) {
        return Input.GetJoystickNames();
    }

    void Update() {
        if (GetKeyDown( KeyCode.H)) {
            ShowKeyboardControlHelpPopup( );
        }


        // We reinitialize the controller data every frame.
        ControllerInputCache.Clear();

        // Check to see if the total number of controllers is different than the one that was connected on the last frame.
        string[] ControllerNames = GetConnectedJoystickNames();
        // Only a change in count triggers a rebuild here. A same-count swap is caught by the name
        // comparison below.
        if (ControllerNames.Length != ConnectedControllers.Count) {
            // We need to reinit and gather the connected joystick names again.
            RefreshControllers();
        }

        // Reset every frame, so it stays true only if some listed name still matches this frame.
        IsControllerAvailable = false;
        if (ConnectedControllers.Count>0) {
            for (int i = 0; i<ConnectedControllers.Count; i++) {
                // Ensure that the ControllerNames are actually the same. Someone could have unplugged a controller and plugged a new/different controller in at exactly the same time.
                if (ControllerNames[i].ToLowerInvariant() != ConnectedControllers[i].RefName) {
                    // Reinit.
                    RefreshControllers();
                } else {
                    // Now we want to make this controller the "active" controller.
                    if (ConnectedControllers[i].RefName != string.Empty && IsControllerAvailable == false) {
                        MainController = ConnectedControllers[i];
                        IsControllerAvailable = true;
                    }
                }
            }
        } else if (GameManager.Instance.IsAndroidTVBuild && HasGaveControllerWarning == false) {
            // We're on Android TV and the user has no controllers or remotes connected for input! Definitely lets them know.
            HasGaveControllerWarning = true;
            // Shown at most once per session, because the flag is never reset.
            MessagePopupManager.Instance.ShowMessage("No Input Device Connected!", "This is the android TV version of this game!\nPlease connect a controller or android remote to be used as an input device!");

            // Analytics tracking.
            GoogleAnalytics.Instance.LogEvent("TV Build No Input Devices", "Logged " + Mathf.RoundToInt(Time.realtimeSinceStartup) + " seconds after app start!", string.Empty, 0);
        }

        // Update to see what "mode" we're in.
        if (IsControllerAvailable) {
            // Check for controller input, and if so, make the switch to controller mode.
            if (IsControllerActive == false) {
                bool HasClicked = IsControllerInUse();
                // Controller mode is entered only when a mapped control is active and no finger is
                // on the screen.
                if (Input.touchCount <= 0 && HasClicked) {
                    // A value of true for IsControllerActive means that we're currently using a controller.
                    SetControllerActiveState(true);
                } else {
                    // IF a touch triggers controller mode when using a controller ever, it could create weird issues with mode switching in the middle of a lvel.
                }
            } else if (Input.touchCount > 0) {
                // Detect if the player touches the screen to go back to touch mode. We only need to check this if we are currently in controller mode.
                SetControllerActiveState(false);
            }
        } else {
            // Is the controller still active?
            if (IsControllerActive) {
                // Controller not available, but the app thinks that it is in controller mode. That means that the controller has just been unplugged!
                SetControllerActiveState(false);
            }
        }
    }
    #endregion

    #region Controller methods.
    /// <summary>
    /// Rebuilds ConnectedControllers in the same order as GetJoystickNames, so Update can compare
    /// by index. Names are stored lowercased, and both the Contains checks and Update's comparison
    /// rely on that. MainController is null until Update picks a new one.
    /// </summary>
    public void RefreshControllers( ) {
        // Reset.
        ConnectedControllers.Clear();
        IsControllerAvailable = false;
        MainController = null;

        // Now find all of the controllers.
        string[] ControllerNames = GetConnectedJoystickNames();


        // Set some debug states.
        bool FoundKeyboardController = false;


        for (int i = 0; i<ControllerNames.Length; i++) {
            // Get the name as lowercase.
            string ControllerName = ControllerNames[i].ToLowerInvariant();

            // Create a controller data using those properties.
            ConnectedControllers.Add(new ControllerData(GetControllerType(ControllerName), ControllerName, AreTriggersFlipped(ControllerName), IsControllerDS3(ControllerName)));


            // Check to see if we have a keyboard controller connected (can only happen when plugged into a non-Windows computer [Macbook], so we need to let the player know about it!).
            if (ControllerName.Contains("keyboard")) {
                FoundKeyboardController = true;
            }
        }


        // The help popup is shown once per refresh, not once per keyboard entry.
        if (FoundKeyboardController) {
            ShowKeyboardControlHelpPopup( );
        }
    }

    public void ShowKeyboardControlHelpPopup( ) {
        MessagePopupManager.Instance.ShowMessage("Keyboard Controller Detected", "[FFFF00]W[-],[FFFF00]A[-],[FFFF00]S[-],[FFFF00]D[-] or [FFFF00]arrow keys[-] to accelerate and turn\n[FFFF00]Q[-] and [FFFF00]C[-] to switch sirens and camera angles\n [FFFF00]Shift[-] for handbrake");
    }

    /// <summary>
    /// Turning controller mode on reads MainController.RefName, so a MainController must be set.
    /// When turning it off, set IsControllerAvailable first, because it decides whether the toast
    /// says the controller was disconnected.
    /// </summary>
    public void SetControllerActiveState(bool IsActive) {
        IsControllerActive = IsActive;
        if (IsControllerActive) {
            JarLoader.DisplayToastMessage("Now using " + MainController.RefName + " for game input!");
            GameManager.Instance.SetControllerUIMode();


            // If we're on the select screen, set us back to the game screen after enabling controller input.
            if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.ControlSelect) == true) {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
            }
        } else {
            JarLoader.DisplayToastMessage((IsControllerAvailable == false ? "Controller disconnected! " : string.Empty) + "Now using touch for game input!");
            GameManager.Instance.SetTouchUIMode();
        }
    }

    /// <summary>
    /// Expects a lowercased name, since Contains is case-sensitive. Xbox words are tested first, so
    /// a name matching both Xbox and Sony words maps to Xbox. Unrecognised names fall back to
    /// Default.
    /// </summary>
    public ButtonMapType GetControllerType(string ControllerRef) {
        if (ControllerRef.Contains("xbox") || ControllerRef.Contains("x-box") || ControllerRef.Contains("onlive") || ControllerRef.Contains("nvidia") || ControllerRef.Contains("madcatz gamepad")) {
            // We're using an Xbox controller. MadCatz is also the official manufacturer of Xbox controllers.
            return ButtonMapType.Xbox;
        } else if (ControllerRef.Contains("playstation") || ControllerRef.Contains("motioninjoy")) {
            // We're using a Sony controller.
            return ButtonMapType.Sony;
        } else if (ControllerRef.Contains("amazon")) {
            // Amazon Android TV remote.
            return ButtonMapType.Amazon;
        } else {
            return ButtonMapType.Default;
        }
    }

    public bool IsControllerDS3(string ControllerRef) {
        return ControllerRef.Contains("playstation3") || ControllerRef.Contains("motioninjoy") || ControllerRef.Contains("playstation(r)3"); // RyoTune & MotionInJoy use PS3. MotionInJoy also uses PlayStation(R)3. Sony's controller actually uses PLAYSTATION(R)3.
    }

    /// <summary>
    /// Narrower than the Xbox test in GetControllerType: only "nvidia controller v01" counts here,
    /// not every nvidia name.
    /// </summary>
    public bool AreTriggersFlipped(string ControllerRef) {
        // Certain controllers with "flipped" trigger axis on Windows.
        return ControllerRef.Contains("nvidia controller v01") || ControllerRef.Contains("x-box") || ControllerRef.Contains("xbox") || ControllerRef.Contains("onlive");
    }

    /// <summary>
    /// Returns the key list of the first ButtonMap entry with this RefName. While a controller is
    /// available it uses the column for MainController's type, otherwise the keyboard column. Sony
    /// pads pick the DS3 column by IsDS3. Returns null when no entry matches.
    /// </summary>
    public KeyCode[] GetButtonKeyNames(string ButtonRef) {
        for (int i = 0; i<ButtonMap.Count; i++) {
            if (ButtonRef == ButtonMap[i].RefName) {
                // Controller type man.
                if (IsControllerAvailable) {
                    switch (MainController.Type) {
                        case ButtonMapType.Xbox:
                            return ButtonMap[i].XboxKeyName;
                        case ButtonMapType.Sony:
                            return MainController.IsDS3 ? ButtonMap[i].Sony_DS3KeyName : ButtonMap[i].SonyKeyName;
                        case ButtonMapType.Amazon:
                            return ButtonMap[i].AmazonKeyName;
                        default:
                            return ButtonMap[i].DefaultKeyName;
                    }
                } else {
                    return ButtonMap[i].KeyboardKeyName;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same column selection as GetButtonKeyNames, for axis names.
    /// </summary>
    public string[] GetButtonAxisNames(string ButtonRef) {
        for (int i = 0; i<ButtonMap.Count; i++) {
            if (ButtonRef == ButtonMap[i].RefName) {
                // Controller type man.
                if (IsControllerAvailable) {
                    switch (MainController.Type) {
                        case ButtonMapType.Xbox:
                            return ButtonMap[i].XboxAxisName;
                        case ButtonMapType.Sony:
                            return MainController.IsDS3 ? ButtonMap[i].Sony_DS3AxisName : ButtonMap[i].SonyAxisName;
                        case ButtonMapType.Amazon:
                            return ButtonMap[i].AmazonAxisName;
                        default:
                            return ButtonMap[i].DefaultAxisName;
                    }
                } else {
                    return ButtonMap[i].KeyboardAxisName;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the name getters, Sony uses one input type for DS3 and other pads. An unmapped button
    /// reports Key.
    /// </summary>
    public InputType GetButtonInputType(string ButtonRef) {
        for (int i = 0; i<ButtonMap.Count; i++) {
            if (ButtonMap[i].RefName == ButtonRef) {
                // Controller type man.
                if (IsControllerAvailable) {
                    switch (MainController.Type) {
                        case ButtonMapType.Xbox:
                            return ButtonMap[i].XboxInputType;
                        case ButtonMapType.Sony:
                            return ButtonMap[i].SonyInputType;
                        case ButtonMapType.Amazon:
                            return ButtonMap[i].AmazonInputType;
                        default:
                            return ButtonMap[i].DefaultInputType;
                    }
                } else {
                    return ButtonMap[i].KeyboardInputType;
                }
            }
        }
        return InputType.Key;
    }

    /// <summary>
    /// Returns the largest value among all keys or axes mapped to the button, reading keys as 1 or
    /// 0, and caches it for the rest of the frame. Example: keys [up, held] give max(0, 1) = 1, and
    /// axes at -0.4 and 0.2 give 0.2. Mathf.Max of an empty array is 0, so a button mapped to
    /// nothing reads 0.
    /// </summary>
    public float GetControllerInputValue(string ButtonName) {
        float InputValue = 0;
        float[] Results = new float[]{};

        if (ControllerInputCache.ContainsKey(ButtonName) == false) {
            switch (GetButtonInputType(ButtonName)) {
                case InputType.Key:
                    // With keys you can just use UnityEngine.Input.GetKey to fetch results.
                    KeyCode[] KeyResult = GetButtonKeyNames(ButtonName);
                    Results = new float[KeyResult.Length];
                    for (int i = 0; i<KeyResult.Length; i++) {
                        Results[i] = (GetKey(KeyResult[i])) ? 1f : 0f;
                    }
                    break;
                case InputType.Axis:
                    string[] AxisResult = GetButtonAxisNames(ButtonName);
                    Results = new float[AxisResult.Length];
                    for (int i = 0; i<AxisResult.Length; i++) {
                        Results[i] = GetAxis(AxisResult[i]);
                    }
                    break;
            }

            // Now get the maximum and cache it.
            InputValue = Mathf.Max(Results);
            ControllerInputCache.Add(ButtonName, InputValue);
        } else {
            // Already cached from somewhere else.
            ControllerInputCache.TryGetValue(ButtonName, out InputValue);
        }
        
        return InputValue;
    }

    /// <summary>
    /// Decides when Update switches into controller mode. Android TV builds always report true.
    /// Elsewhere any non-zero mapped control counts, except triggers and select/start.
    /// </summary>
    public bool IsControllerInUse() {
        if (GameManager.Instance.IsAndroidTVBuild) {
            // Android TV always uses a controller since it needs to be connected to an input device.
            return true;
        } else {
            for (int i = 0; i<ButtonMap.Count; i++) {
                if (ButtonMap[i].RefName.Contains("trigger")) {
                    // Triggers often float from like -1 to 1 or something. Since that value is forced to 0~1, it could return true when the controller is not actually being used.
                    continue;
                } else if (ButtonMap[i].RefName == "btn_select" || ButtonMap[i].RefName == "btn_start") {
                    // Common gamepad back buttons that we obviously will not use to switch input methods mid game.
                    continue;
                } else {
                    if (Mathf.Approximately(GetControllerInputValue(ButtonMap[i].RefName), 0) == false) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    #endregion

    #region General game input methods.
    /// <summary>
    /// A non-zero touch axis wins. Otherwise the result is accelerate minus brake, each the
    /// strongest of its three inputs clamped to 0..1. Example: right trigger 0.8 and left trigger
    /// 0.3 give 0.5, always within -1..1.
    /// </summary>
    public float GetAcceleration() {
        float Accelerating = Mathf.Clamp01(Mathf.Max(new float[]{
            GetControllerInputValue("right_trigger"),
            GetControllerInputValue("btn_bottom"),
            GetControllerInputValue("dpad_up")
        }));

        float Braking = Mathf.Clamp01(Mathf.Max(new float[]{
            GetControllerInputValue("left_trigger"),
            GetControllerInputValue("btn_left"),
            GetControllerInputValue("dpad_down")
        }));

        float Value = GetAxis("Vertical_TouchInput");


        return (Mathf.Approximately(Value, 0)) ? (Accelerating - Braking) : Value;
    }

    /// <summary>
    /// Folds the d-pad and left stick into one value. Left and up count negative, right and down
    /// positive, and the stick's vertical axis takes precedence over its horizontal one. The sum is
    /// clamped, so d-pad right plus down gives 2, returned as 1. A value is returned only on the
    /// frame it changes, so holding a direction gives it once, then 0.
    /// </summary>
    public float GetMenuNavigation() {
        float FinalValue = 0;

        float LeftAnalogHorizontal = GetControllerInputValue("left_analog_horizontal");
        float LeftAnalogVertical = GetControllerInputValue("left_analog_vertical");

        float DpadLeft = GetControllerInputValue("dpad_left");
        float DpadRight = GetControllerInputValue("dpad_right");
        float DpadUp = GetControllerInputValue("dpad_up");
        float DpadDown = GetControllerInputValue("dpad_down");


        if (DpadLeft == DpadRight) {
            FinalValue += DpadLeft;
        } else if (DpadLeft > 0) {
            FinalValue -= DpadLeft;
        } else if (DpadRight > 0) {
            FinalValue += DpadRight;
        }

        if (DpadUp == DpadDown) {
            FinalValue += DpadUp;
        } else if (DpadUp > 0) {
            FinalValue -= DpadUp;
        } else if (DpadDown > 0) {
            FinalValue += DpadDown;
        }


        if (Mathf.Approximately(LeftAnalogVertical, 0) == false) {
            FinalValue += LeftAnalogVertical;
        } else {
            if (Mathf.Approximately(LeftAnalogHorizontal, 0) == false) {
                FinalValue += LeftAnalogHorizontal;
            }
        }


        // Make sure that the value is within limits.
        FinalValue = Mathf.Clamp(FinalValue, -1, 1);

        // Compare to the last frame to make sure that only new values are returned!
        if (LastMenuNavigation != FinalValue) {
            LastMenuNavigation = FinalValue;
            return FinalValue;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Edge-triggered: true only on the frame the press starts. The last state is stored on every
    /// call, so call once per frame; a second call in the same frame returns false.
    /// </summary>
    public bool GetMenuConfirm() {
        bool Value = (GetControllerInputValue("btn_start") > 0 || GetControllerInputValue("btn_bottom") > 0 || GetKey(KeyCode.Return));
        if (Value != LastMenuConfirm) {
            LastMenuConfirm = Value;
            return Value;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Edge-triggered like GetMenuConfirm.
    /// </summary>
    public bool GetBackscreenKey() {
        bool Value = (GetControllerInputValue("btn_select") > 0);
        if (Value != LastBackscreenKey) {
            LastBackscreenKey = Value;
            return Value;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Edge-triggered like GetMenuConfirm.
    /// </summary>
    public bool GetTopButton() {
        bool Value = (GetControllerInputValue("btn_top") > 0);
        if (Value != LastTopButton) {
            LastTopButton = Value;
            return Value;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Edge-triggered like GetMenuConfirm.
    /// </summary>
    public bool GetRightButton() {
        bool Value = (GetControllerInputValue("btn_right") > 0);
        if (Value != LastRightButton) {
            LastRightButton = Value;
            return Value;
        } else {
            return false;
        }
    }

    public float GetHandbrake() {
        return GetControllerInputValue("left_bumper");
    }

    /// <summary>
    /// A non-zero touch lean axis wins; otherwise the left stick's vertical axis is used.
    /// </summary>
    public float GetWheelie() {
        float Value = GetControllerInputValue("left_analog_vertical");
        float TouchValue = GetAxis("Lean_TouchInput");
        return (Mathf.Approximately(TouchValue, 0)) ? Value : TouchValue;
    }

    public float GetNitro() {
        return GetControllerInputValue("right_bumper");
    }

    /// <summary>
    /// Adds the d-pad to the stick without clamping, so the controller result spans -2..2. Example:
    /// stick at 1 plus d-pad right gives 2. A non-zero touch axis replaces the controller result
    /// entirely.
    /// </summary>
    public float GetHorizontalTurn() {
        float Value = GetControllerInputValue("left_analog_horizontal");
        float ValueLeftDpad = GetControllerInputValue("dpad_left");
        float ValueRightDpad = GetControllerInputValue("dpad_right");

        if (ValueLeftDpad == ValueRightDpad) {
            Value += ValueLeftDpad;
        } else if (ValueLeftDpad > 0) {
            Value -= ValueLeftDpad;
        } else if (ValueRightDpad > 0) {
            Value += ValueRightDpad;
        }

        float TouchValue = GetAxis("Horizontal_TouchInput");

        return (Mathf.Approximately(TouchValue, 0)) ? Value : TouchValue;
    }
    #endregion

    // Custom Input system that allows us to set axes quickly for touch input.
    #region Unity method replacements for touch input.
    private float GetExtraAxisVal(string AxisName) {
        foreach (InputData OInput in InputExtra) {
            if (OInput.InputName == AxisName) {
                return OInput.Value;
            }
        }
        return 0f;
    }

    /// <summary>
    /// A value set here stays until it is set again, so touch controls must write 0 on release. The
    /// first call for a name adds its entry.
    /// </summary>
    public void SetAxis(string AxisName, float Value) {
        foreach (InputData OInput in InputExtra) {
            if (OInput.InputName == AxisName) {
                OInput.Value = Value;
                return;
            }
        }

        // We didn't find the input here, so add it.
        InputExtra.Add(new InputData(AxisName, Value));
    }

    /// <summary>
    /// Unity axis plus touch value, clamped: 0.6 and 0.7 give 1. The name must be defined in
    /// Unity's Input settings, since Input.GetAxis throws on unknown axes.
    /// </summary>
    public float GetAxis(string AxisName) {
        return Mathf.Clamp(Input.GetAxis(AxisName)+GetExtraAxisVal(AxisName), -1, 1);
    }

    public float GetAxisRaw(string AxisName) {
        return Mathf.Clamp(Input.GetAxisRaw(AxisName)+GetExtraAxisVal(AxisName), -1, 1);
    }

    public bool GetButton(string ButtonName) {
        return Input.GetButton(ButtonName);
    }

    public bool GetButtonDown(string ButtonName) {
        return Input.GetButtonDown(ButtonName);
    }

    public bool GetKey(KeyCode KeyName) {
        return Input.GetKey(KeyName);
    }

    public bool GetKeyDown(KeyCode KeyName) {
        return Input.GetKeyDown(KeyName);
    }
    #endregion

    /// <summary>
    /// Selects which ButtonMapping columns are read. Default covers any unrecognised controller.
    /// </summary>
    public enum ButtonMapType {
        Xbox = 0,
        Sony = 1,
        Amazon = 2,
        Default = 3
    }

    public enum InputType {
        Key = 0,
        Axis = 1
    }

}
