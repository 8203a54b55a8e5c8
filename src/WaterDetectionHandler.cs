/*
 * Flags whether this object is inside a water-tagged trigger; leaving any such trigger clears the
 * flag, even while another one still overlaps.
 */
using UnityEngine;

public class WaterDetectionHandler : MonoBehaviour
{
	public bool IsInWater { get; set; }

	public void ResetState()
	{
		IsInWater = false;
	}

	public void OnTriggerEnter(Collider Obj)
	{
		if (Obj.CompareTag("Water"))
		{
			IsInWater = true;
		}
	}

	public void OnTriggerExit(Collider Obj)
	{
		if (Obj.CompareTag("Water"))
		{
			ResetState();
		}
	}
}
