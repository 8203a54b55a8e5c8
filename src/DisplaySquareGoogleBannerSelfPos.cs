/*
 * Sizes an NGUI widget to the medium-rectangle ad size in UI units, then asks AdMob for a banner
 * at the widget's on-screen top-left corner. Awake records the widget's left and top anchor
 * ratios, the screen height and the density. Each OnEnable restores those anchors, resizes the
 * widget, and starts a coroutine that reads the laid-out bounds and converts them to
 * density-independent units for the banner request.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;

public class DisplaySquareGoogleBannerSelfPos : MonoBehaviour
{
	UIWidget SelfWidget;
	float ScrHeight;
	float ScrDPI;

	Vector2 StoredAlignmentAnchors = Vector2.zero;
	
	void Awake()
	{
		SelfWidget = GetComponent<UIWidget>();

		ScrHeight = Screen.height;
		ScrDPI = JarLoader.GetDensity();

		StoredAlignmentAnchors = new Vector2(SelfWidget.leftAnchor.relative, SelfWidget.topAnchor.relative);
	}

	void OnEnable()
	{
		if (ScrDPI <= 0)
		{
			GoogleAnalytics.Instance.LogError("ScrDPI checks failed! Falling back to default!");
			ScrDPI = 160;
		}

		UIRoot UIMain = GameManager.Instance.NGUIUIRoot;

		SelfWidget.UpdateAnchors();
		SelfWidget.leftAnchor.Set(StoredAlignmentAnchors.x, 0);
		SelfWidget.topAnchor.Set(StoredAlignmentAnchors.y, 0);
		SelfWidget.UpdateAnchors();

		// Density-independent units scale by dpi/160; for example, 320 dpi with
		// pixelSizeAdjustment 1 doubles the ad's width in pixels.
		SelfWidget.width = Mathf.RoundToInt((AdSize.MediumRectangle.Width * UIMain.pixelSizeAdjustment) * (ScrDPI / 160));
		SelfWidget.height = Mathf.RoundToInt((AdSize.MediumRectangle.Height * UIMain.pixelSizeAdjustment) * (ScrDPI / 160));

		StartCoroutine(CalculateAdPosition());
	}

	IEnumerator CalculateAdPosition()
	{
		// Two frame ends pass so the anchor and size changes made in OnEnable are laid out before
		// the bounds are read.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Camera SelfUICamera = GameManager.Instance.NGUIUICamera;

		Bounds SelfBounds = NGUIMath.CalculateAbsoluteWidgetBounds(SelfWidget.transform);
		Vector3 ScreenPoint = SelfUICamera.WorldToScreenPoint(new Vector3(SelfBounds.min.x, SelfBounds.max.y, 0));
		Vector3 BottomLeftScreenPoint = SelfUICamera.WorldToScreenPoint(SelfBounds.min);

		int xPos = Mathf.RoundToInt(ScreenPoint.x / (ScrDPI / 160));
		// Unity screen y grows upward but the ad is placed from the top, so y is flipped; e.g.
		// height 1920, top edge at 1800 and 320 dpi give yPos 60.
		int yPos = Mathf.RoundToInt((ScrHeight - ScreenPoint.y) / (ScrDPI / 160));

		AdMob_Manager.Instance.LoadBanner(AdSize.MediumRectangle, xPos, yPos, true);
	}
}
