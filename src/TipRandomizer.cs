/*
 * Each time the object is enabled, its label shows a fixed title line followed by one tip picked
 * at random.
 */
using UnityEngine;

public class TipRandomizer : MonoBehaviour 
{
	private UILabel SelfUILabel;

	private string TitleText = "[FFEE00][b]Tap[/b] a mode to play![-]";
	private string[] Tips = { "[sup]Tip: Unlocked bikes are available across all modes![/sup]",
							  "[sup]Tip: Freeroam allows you to explore the city freely![/sup]",
							  "[sup]Tip: Change bike by selecting the bike icon ingame![/sup]",
							  "[sup]Tip: The bikes screen shows how to unlock bikes![/sup]" };

	private void Awake()
	{
		SelfUILabel = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
		// Tips.Length - 1.
		SelfUILabel.text = TitleText + "\n" + Tips[UnityEngine.Random.Range(0, Tips.Length)];
	}
}
