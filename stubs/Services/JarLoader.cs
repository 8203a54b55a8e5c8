// Stands in for JarLoader, the game's bridge to the phone (haptics, toasts, screen density).
using UnityEngine;

public static class JarLoader
{
	public static void DoHapticFeedback(int Type)
	{
	}

	public static void DisplayToastMessage(string Message)
	{
		Debug.Log("Toast: " + Message);
	}

	public static float GetDensity()
	{
		return Screen.dpi;
	}
}
