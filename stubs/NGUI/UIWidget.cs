// Stands in for NGUI's UIWidget and the widgets UILabel, UISprite and UITexture (centre pivot).
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public int width
	{
		get { return mWidth; }
		// Any size is taken here, zero or negative too, while NGUI raises a width or height below
		// the widget's minimum up to that minimum.
		set { Keep(value - mWidth, leftAnchor, rightAnchor, true); mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { Keep(value - mHeight, bottomAnchor, topAnchor, false); mHeight = value; }
	}

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// Bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			return new Vector3[] { transform.TransformPoint(new Vector3(-x, -y)), transform.TransformPoint(new Vector3(-x, y)),
				transform.TransformPoint(new Vector3(x, y)), transform.TransformPoint(new Vector3(x, -y)) };
		}
	}

	protected override void OnAnchor()
	{
		Vector3 pos = transform.localPosition;
		float l = pos.x - width * 0.5f, r = pos.x + width * 0.5f, b = pos.y - height * 0.5f, t = pos.y + height * 0.5f;
		if (leftAnchor.target != null) l = Side(leftAnchor, true);
		if (rightAnchor.target != null) r = Side(rightAnchor, true);
		if (bottomAnchor.target != null) b = Side(bottomAnchor, false);
		if (topAnchor.target != null) t = Side(topAnchor, false);
		mWidth = Mathf.RoundToInt(r - l);
		mHeight = Mathf.RoundToInt(t - b);
		transform.localPosition = new Vector3((l + r) * 0.5f, (b + t) * 0.5f, pos.z);
	}

	// A side anchored alone stays in place when the size changes.
	void Keep(int delta, AnchorPoint low, AnchorPoint high, bool horizontal)
	{
		if ((low.target != null) == (high.target != null)) return;
		float d = (low.target != null ? 0.5f : -0.5f) * delta;
		Vector3 p = transform.localPosition;
		if (horizontal) p.x += d * transform.localScale.x;
		else p.y += d * transform.localScale.y;
		transform.localPosition = p;
	}

	// The anchor's side in the parent's space: the target widget's rectangle, or the target's position.
	float Side(AnchorPoint a, bool horizontal)
	{
		Vector3 min = a.target.position, max = min;
		UIWidget w = a.target.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] c = w.worldCorners;
			min = c[0];
			max = c[2];
		}
		if (transform.parent != null)
		{
			min = transform.parent.InverseTransformPoint(min);
			max = transform.parent.InverseTransformPoint(max);
		}
		float lo = horizontal ? min.x : min.y, hi = horizontal ? max.x : max.y;
		return lo + (hi - lo) * a.relative + a.absolute;
	}
}

public class UILabel : UIWidget
{
	/// <summary>
	/// A plain field, so setting it lays nothing out, while NGUI's label marks its text for
	/// reprocessing when it changes.
	/// </summary>
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
