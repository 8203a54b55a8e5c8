// Stands in for NGUI's UIRect (anchored base of widgets and panels) and UIPanel.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }
	public GameObject cachedGameObject { get { return gameObject; } }

	public void UpdateAnchors() { OnAnchor(); }
	public void ResetAndUpdateAnchors() { OnAnchor(); }

	public void SetAnchor(GameObject target, float left, float bottom, float right, float top)
	{
		Transform t = target != null ? target.transform : null;
		leftAnchor.Set(t, left, 0f);
		bottomAnchor.Set(t, bottom, 0f);
		rightAnchor.Set(t, right, 0f);
		topAnchor.Set(t, top, 0f);
	}

	protected virtual void OnAnchor() { }
}

/// <summary>
/// Anchors never move a panel here, since OnAnchor stays empty, while NGUI's panel uses them to
/// place its clipping region.
/// </summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
