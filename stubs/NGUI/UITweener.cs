// Stands in for NGUI's UITweener and TweenColor: tweens that run in unscaled time while enabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// NGUI also has Loop, as value 1; it is absent here.
	/// </summary>
	public enum Style { Once, PingPong = 2 }

	public Style style = Style.Once;
	public float duration = 1f;

	float mFactor;
	float mDirection = 1f;

	protected void Update()
	{
		mFactor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * mDirection;

		if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDirection = -mDirection;
		}

		if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			// NGUI also runs its onFinished delegates here; this stub has none.
			enabled = false;
			return;
		}
		OnUpdate(mFactor);
	}

	public void PlayForward()
	{
		mDirection = 1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mColor = Color.white;

	UIWidget Widget
	{
		get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; }
	}

	public Color value
	{
		get { return Widget != null ? Widget.color : mColor; }
		set { mColor = value; if (Widget != null) Widget.color = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = Color.Lerp(from, to, factor);
	}
}
