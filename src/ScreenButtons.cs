/*
 * Groups one menu button's widgets and select handlers so ScreenOptionHighlightHandler can
 * recolour it and fire whichever handler is set.
 */
using UnityEngine;

[System.Serializable]
public class ScreenButtons
{
	public UISprite ButtonSprite;
	public ButtonHandler ButtonEvent;
	public UITexture IASTexture;
	public IAS_Handler IASHandler;
	public LevelButtonHandler LevelButtonEvent;
	/// <summary>
	/// Captured from the sprite or texture colour before highlighting, so the colour can be
	/// restored afterwards.
	/// </summary>
	public Color DefaultColor { get; set; }

	public ScreenButtons(UISprite InButtonSprite, ButtonHandler InButtonEvent, UITexture InIASTexture, IAS_Handler InIASHandler, LevelButtonHandler InLevelButtonEvent)
	{
		ButtonSprite = InButtonSprite;
		ButtonEvent = InButtonEvent;
		IASTexture = InIASTexture;
		IASHandler = InIASHandler;
		LevelButtonEvent = InLevelButtonEvent;
	}
}
