/*
 * Serializable inspector references for one level-select button: its labels, background, three
 * stars, click handler and container.
 */
using UnityEngine;

[System.Serializable]
public class LevelButtonData
{
	public UILabel MissionName;
	public UILabel MissionID;
	public UISprite ColouredBackground;
	public UISprite Star1;
	public UISprite Star2;
	public UISprite Star3;
	public LevelButtonHandler ButtonHandler;
	public GameObject Container;
}
