/*
 * Click and controller select both play the select sound, log the mode and mission, then ask
 * GameManager to start that level.
 */
using UnityEngine;

public class LevelButtonHandler : MonoBehaviour
{
	public int ModeId;
	public int MissionId;

	public void OnControllerSelect()
	{
		DoEvent();
	}

	void OnClick()
	{
		DoEvent();
	}

	void DoEvent()
	{
		SoundManager.Instance.PlaySound(SoundManager.SoundList.Select, 1.0f, 0.75f);

		GoogleAnalytics.Instance.LogEvent("Level Selection Clicks", "Mode " + ModeId.ToString(), "Mission " + MissionId.ToString(), 0);
		GameManager.Instance.StartLevel(ModeId, MissionId);
	}
}
