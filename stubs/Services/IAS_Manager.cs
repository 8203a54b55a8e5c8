// Stands in for the cross-promotion banner plugin: a blank texture and a store address per listed slot.
using System.Collections.Generic;
using UnityEngine;

public class IAS_Manager : MonoBehaviour
{
	public static IAS_Manager Instance;

	public List<string> MainBannerURLs = new List<string>();
	public List<string> BackscreenBannerURLs = new List<string>();

	public bool Main_IASReady { get { return MainBannerURLs.Count > 0; } }
	public bool Backscreen_IASReady { get { return BackscreenBannerURLs.Count > 0; } }
	public string BundleID { get { return Application.identifier; } }

	void Awake()
	{
		Instance = this;
	}

	public Texture2D GetAdTexture(int id, bool backscreen)
	{
		string url = GetAdURL(id, backscreen);
		if (url == string.Empty) return null;
		Texture2D tex = new Texture2D(1, 1);
		tex.name = url;
		return tex;
	}

	public string GetAdURL(int id, bool backscreen)
	{
		List<string> slots = backscreen ? BackscreenBannerURLs : MainBannerURLs;
		return id >= 0 && id < slots.Count ? slots[id] : string.Empty;
	}

	public void ResetMainBanners() { }
	public void ResetBackscreenBanners() { }
}
