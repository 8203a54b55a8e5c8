/*
 * Maps a held UI button to a touch input axis. Pressing sets +1 for Accelerator, RightTurn and
 * LeanBackward and -1 for their partners, and releasing sets that axis to 0.
 */
using UnityEngine;

public class VehicleAccelButtonHandler : MonoBehaviour
{
	public Type ButtonType;
	public enum Type
	{
		Accelerator,
		Break,
		LeftTurn,
		RightTurn,
		LeanForward,
		LeanBackward,
	}

	void OnPress(bool IsDown)
	{
		switch (ButtonType)
		{
		case Type.Accelerator:
		case Type.Break:
			// Releasing either button zeroes the shared axis even while its partner is still held.
			InputManager.Instance.SetAxis("Vertical_TouchInput", IsDown ? (ButtonType == Type.Accelerator) ? 1.0f : -1.0f : 0.0f);
			break;
		case Type.LeftTurn:
		case Type.RightTurn:
			InputManager.Instance.SetAxis("Horizontal_TouchInput", IsDown ? (ButtonType == Type.RightTurn) ? 1.0f : -1.0f : 0.0f);
			break;
		case Type.LeanForward:
		case Type.LeanBackward:
			InputManager.Instance.SetAxis("Lean_TouchInput", IsDown ? (ButtonType == Type.LeanBackward) ? 1.0f : -1.0f : 0.0f);
			break;

		default:
			break;
		}
	}
}
