/*
 * Flashes each LensFlare on its own repeating cycle while the siren is active. The three timing
 * lists are read by the same index as SirenLights and need at least as many entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class SirenHandler : MonoBehaviour
{
	public bool SirenActive = false;
	public List<LensFlare> SirenLights = new List<LensFlare>();
	public List<float> SirenTimingsStart = new List<float>();
	public List<float> SirenTimingsEnd = new List<float>();
	public List<float> SirenTimingsWait = new List<float>();
	List<float> SirenCounters = new List<float>();

	void Awake()
	{
		// Counters are sized once here, so the light count is fixed from Awake on.
		for (int i = 0; i < SirenLights.Count; i++)
		{
			SirenCounters.Add(0.0f);
		}
	}

	public void SetSirenState(bool Active)
	{
		SirenActive = Active;

		// Deactivating disables every flare but keeps the counters, so reactivation resumes each
		// light mid-cycle.
		if (!SirenActive)
		{
			for (int i = 0; i < SirenLights.Count; i++)
			{
				SirenLights[i].enabled = false;
			}
		}
	}

	void Update()
	{
		if (!SirenActive)
		{
			return;
		}

		for (int i = 0; i < SirenLights.Count; i++)
		{
			// A cycle lasts start + end + wait seconds; e.g. 0.2, 0.3 and 0.5 light a flare from
			// 0.2 to 0.5 s and leave it dark until 1.0 s, when the counter wraps to 0.
			SirenCounters[i] = (SirenCounters[i] >= SirenTimingsStart[i] + SirenTimingsEnd[i] + SirenTimingsWait[i]) ? 0.0f : SirenCounters[i] + Time.deltaTime;

			if (SirenCounters[i] >= SirenTimingsStart[i] && SirenCounters[i] <= SirenTimingsStart[i] + SirenTimingsEnd[i])
			{
				if (!SirenLights[i].enabled)
				{
					SirenLights[i].enabled = true;
				}
			}
			else
			{
				if (SirenLights[i].enabled)
				{
					SirenLights[i].enabled = false;
				}
			}
		}
	}
}
