/*
 * Inspector references for one level-select page: its lock overlay and message, widget and button
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPageRef : MonoBehaviour
{
	public GameObject LockedOverlay;
	public UILabel LockedMessage;

	public UIWidget SelfWidget;

	public List<LevelButtonData> LevelButtons = new List<LevelButtonData>();
}
