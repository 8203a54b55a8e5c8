// Stands in for NGUI's Localization: the languages of Resources/Localization.csv and the chosen one.
using System;
using System.IO;
using UnityEngine;

public static class Localization
{
	static string[] mLanguages;

	public static string[] knownLanguages
	{
		get
		{
			if (mLanguages == null)
			{
				string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
				// The file is read from disk beside the program, where NGUI loads it through
				// Resources.
				if (File.Exists(path)) mLanguages = File.ReadAllLines(path)[0].Split(',')[1..];
			}
			return mLanguages;
		}
	}

	public static string language
	{
		get
		{
			if (knownLanguages == null) return null;
			string lang = PlayerPrefs.GetString("Language", mLanguages[0]);
			return Array.IndexOf(mLanguages, lang) < 0 ? mLanguages[0] : lang;
		}
		set
		{
			if (knownLanguages != null && Array.IndexOf(mLanguages, value) >= 0) PlayerPrefs.SetString("Language", value);
		}
	}
}
