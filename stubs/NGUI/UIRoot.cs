// Stands in for NGUI's UIRoot (UI scale) and UIAtlas (sprite sheet asset).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight;

	public float pixelSizeAdjustment
	{
		get { return manualHeight > 0 ? (float)manualHeight / Screen.height : 1f; }
	}
}

public class UIAtlas : MonoBehaviour
{
}
