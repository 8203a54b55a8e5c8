using UnityEngine;

/// <summary>
/// Very simple script that only activates the specified object on click. Can be used for showing hidden objects.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Game object that will be activated.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// Whether the object will be set active (true) or disabled (false).
	/// </summary>

	public bool state = true;

	void OnClick ()
	{
		// A null target is ignored. With state false, the click hides the target instead.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
