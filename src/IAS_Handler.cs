/*
 * Shows one IAS banner texture from IAS_Manager in a UITexture and opens its URL on click or
 * controller select, using the main or the backscreen set according to backscreen_ad. It polls
 * each frame until a texture arrives. On disable it resets that set and clears its flags, so
 * loading repeats after the object is enabled again.
 */
using UnityEngine;

public class IAS_Handler : MonoBehaviour
{
	public int bannerID = 0;
	public bool backscreen_ad = false;

	UITexture SelfUITex;
	bool textureSet = false;
	float LastUpdated;

	public GameObject LinkedStars;

	bool HadTextureSinceEnable;

	void Awake()
	{
		SelfUITex = GetComponent<UITexture>();
	}

	void Start()
	{
		if (!textureSet)
		{
			LoadTexture();
		}
	}

	void OnDisable()
	{
		if (backscreen_ad)
		{
			IAS_Manager.Instance.ResetBackscreenBanners();
		}
		else
		{
			IAS_Manager.Instance.ResetMainBanners();
		}
		HadTextureSinceEnable = false;
		textureSet = false;
	}

	/// <summary>
	/// Both flags are set together in LoadTexture and cleared together in OnDisable, so this polls
	/// every frame from enable until a texture is assigned.
	/// </summary>
	void Update()
	{
		if (!HadTextureSinceEnable && !textureSet)
		{
			LoadTexture();
		}
	}

	void LoadTexture()
	{
		if ((backscreen_ad && !IAS_Manager.Instance.Backscreen_IASReady) ||
		    (!backscreen_ad && !IAS_Manager.Instance.Main_IASReady))
		{
			return;
		}

		if (IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad) != null)
		{
			SelfUITex.mainTexture = IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad);
			LastUpdated = Time.time;
			textureSet = true;
			HadTextureSinceEnable = true;

			if (LinkedStars != null)
			{
				LinkedStars.SetActive(true);
			}
		}
	}

	public void OnControllerSelect()
	{
		OnClick();
	}

	void OnClick()
	{
		if ((backscreen_ad && !IAS_Manager.Instance.Backscreen_IASReady) ||
		    (!backscreen_ad && !IAS_Manager.Instance.Main_IASReady))
		{
			return;
		}

		string AdURL = IAS_Manager.Instance.GetAdURL(bannerID, backscreen_ad);

		// Strips the store-page prefix so the analytics label holds just the app ID when the URL
		// is a store link; other URLs are logged unchanged.
		GoogleAnalytics.Instance.IASLogEvent("IAS Clicks", IAS_Manager.Instance.BundleID + " " + (backscreen_ad ? "(backscreen)" : "(main)"), AdURL.Replace("https://play.google.com/store/apps/details?id=", string.Empty), 0);

		if (AdURL != string.Empty)
		{
			Application.OpenURL(AdURL);
		}
	}
}
