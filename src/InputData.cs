/*
 * Data holders for the input system: a named axis value that InputManager adds onto Unity's axis
 * reading, and a per-button mapping giving key codes, axis names and input type for the keyboard
 * and each controller family. It also holds a record of one connected controller's type and flags.
 */
using UnityEngine;

public class InputData
{
	public string InputName;
	public float Value;
	
	public InputData(string InInputName, float InValue = 0f)
	{
		InputName = InInputName;
		Value = InValue;
	}
}

[System.Serializable]
public class ButtonMapping
{
	public string RefName;
	
	[Space]
	public InputManager.InputType KeyboardInputType;
	/// <summary>
	/// Arrays allow several keys or axes per button; InputManager reads each one and takes the
	/// largest value.
	/// </summary>
	public KeyCode[] KeyboardKeyName;
	public string[] KeyboardAxisName;
	
	[Space]
	public InputManager.InputType XboxInputType;
	public KeyCode[] XboxKeyName;
	public string[] XboxAxisName;
	
	[Space]
	public InputManager.InputType SonyInputType;
	public KeyCode[] SonyKeyName;
	public string[] SonyAxisName;
	
	[Space]
	public InputManager.InputType Sony_DS3InputType;
	public KeyCode[] Sony_DS3KeyName;
	public string[] Sony_DS3AxisName;
	
	[Space]
	public InputManager.InputType AmazonInputType;
	public KeyCode[] AmazonKeyName;
	public string[] AmazonAxisName;
	
	[Space]
	public InputManager.InputType DefaultInputType;
	public KeyCode[] DefaultKeyName;
	public string[] DefaultAxisName;
}

public class ControllerData
{
	public InputManager.ButtonMapType Type;
	/// <summary>
	/// RefName holds the lowercased joystick name, which InputManager compares each frame to detect
	/// a swapped controller.
	/// </summary>
	public string RefName;
	public bool IsTriggersFlipped;
	public bool IsDS3;
	
	public ControllerData(InputManager.ButtonMapType InType, string InRefName, bool InIsTriggersFlipped, bool InIsDS3)
	{
		Type = InType;
		RefName = InRefName;
		IsTriggersFlipped = InIsTriggersFlipped;
		IsDS3 = InIsDS3;
	}
}
