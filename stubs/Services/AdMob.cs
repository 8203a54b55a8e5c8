// Stands in for the AdMob plugin (AdSize and AdMob_Manager): requests are recorded and printed, no ad ever fills.
using UnityEngine;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);

		public int Width { get; private set; }
		public int Height { get; private set; }

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public override string ToString()
		{
			return Width + "x" + Height;
		}
	}
}

public class AdMob_Manager : MonoBehaviour
{
	public static AdMob_Manager Instance;

	public bool EnableAdMob = true;

	public bool BannerShown { get; private set; }
	public AdSize BannerSize { get; private set; }
	public int BannerX { get; private set; }
	public int BannerY { get; private set; }

	public bool IntIsReady { get { return false; } }
	public bool IntIsLoading { get { return false; } }
	public bool IntWantedVisible { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void LoadBanner(AdSize Size, int X, int Y, bool Display)
	{
		BannerSize = Size;
		BannerX = X;
		BannerY = Y;
		BannerShown = Display && EnableAdMob;
		Debug.Log("AdMob: banner " + Size + " at " + X + ", " + Y + (BannerShown ? " shown" : " hidden"));
	}

	public void HideBanner(bool IsOverlay)
	{
		BannerShown = false;
		Debug.Log("AdMob: hide banner");
	}

	public void ShowBanner(bool IsOverlay)
	{
		BannerShown = EnableAdMob && BannerSize != null;
		if (BannerShown) Debug.Log("AdMob: show banner");
	}

	public void DestroyBanner()
	{
		BannerShown = false;
		BannerSize = null;
		Debug.Log("AdMob: destroy banner");
	}

	public void LoadInterstitial(bool DisplayWhenLoaded, bool IsOverlay)
	{
		IntWantedVisible = DisplayWhenLoaded && EnableAdMob;
		Debug.Log("AdMob: interstitial requested, none filled");
	}

	public void CancelInterstitial()
	{
		IntWantedVisible = false;
		Debug.Log("AdMob: interstitial cancelled");
	}
}
