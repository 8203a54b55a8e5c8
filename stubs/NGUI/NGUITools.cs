// Stands in for NGUI's NGUITools and NGUIMath helpers.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);

		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
		// Disabled widgets count toward the bounds here, while NGUI skips them by default.
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 c in w.worldCorners)
			{
				min = Vector3.Min(min, c);
				max = Vector3.Max(max, c);
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
