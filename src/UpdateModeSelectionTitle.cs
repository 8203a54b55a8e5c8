/*
 * When enabled, sets the prompt label to name the active mode. The text is only rebuilt when the
 * mode differs from the last one shown, starting from 1.
 */
using UnityEngine;
public class UpdateModeSelectionTitle : MonoBehaviour {
	private UILabel SelfLabel;
	int LastModeId = 1;
	void Awake () {
		SelfLabel = GetComponent<UILabel>();
	}

	void OnEnable () {
		var CurrentModeId = MissionManager.Instance.ActiveModeId;
		if (LastModeId != CurrentModeId) {
			SelfLabel.text = "[FFEE00][b]Tap[/b] a [b]" + MissionManager.Instance.Modes[CurrentModeId].ModeName + "[/b] mission to play![-]\n[sup]Try earn more stars to unlock more bikes![/sup]";
			LastModeId = CurrentModeId;
		}
	}
}
