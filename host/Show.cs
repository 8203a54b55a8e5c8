/*
 * Prints the game's state as text. All lists the active screens with their seen labels and
 * textures, the popup and its visible buttons, the underwater overlay, the playing sounds, the
 * last opened URL and any GUI drawn. One prints an object's activity, transform, layer and tag,
 * then each component's public instance members, read by reflection. Text turns each value into a
 * short string, and plain structs are expanded through State.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// What `show` prints (what the player sees) and `show NAME` (one object's state).
/// </summary>
public static class Show
{
	public static void All()
	{
		ScreenManager Sm = ScreenManager.Instance;
		// Screens are listed in the order of ScreenManager.Screens, and only those that are
		// activeSelf.
		Console.WriteLine("screens: " + string.Join(", ", Sm.Screens.Where(S => S.activeSelf).Select(S => S.name)));
		foreach (GameObject S in Sm.Screens.Where(S => S.activeSelf))
		{
			foreach (UILabel L in S.GetComponentsInChildren<UILabel>())
				if (L.text != "" && Seen(L.transform)) Console.WriteLine("  " + L.name + ": " + Flat(L.text));
			foreach (UITexture T in S.GetComponentsInChildren<UITexture>())
				if (T.mainTexture != null && Seen(T.transform)) Console.WriteLine("  " + T.name + ": image " + T.mainTexture.name);
		}
		MessagePopupManager Popup = MessagePopupManager.Instance;
		if (Popup.Container.activeSelf)
			Console.WriteLine("popup: " + Flat(Popup.TitleLabel.text) + " | " + Flat(Popup.BodyLabel.text) + " | " + string.Join(" ",
				new[] { Popup.YesContainer, Popup.NoContainer, Popup.OkContainer }.Where(B => B.activeSelf).Select(B => "[" + B.name + ": " + B.GetComponentInChildren<UILabel>().text + "]")));
		if (CameraManager.Instance.UnderwaterUIOverlay.activeSelf) Console.WriteLine("underwater overlay");
		float Volume;
		// It counts as muted only when the mixer has a MasterVolume parameter at or below -80; a
		// missing parameter reads as not muted.
		bool Muted = SoundManager.Instance.AudioMixers[0].GetFloat("MasterVolume", out Volume) && Volume <= -80f;
		// A source muted through the mixer is still listed if it is playing with a volume above
		// zero.
		Console.WriteLine("sounds" + (Muted ? " (muted)" : "") + ": " + string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(A => A.isPlaying && A.volume > 0f).Select(A => A.name)));
		if (Application.LastOpenedURL != null) Console.WriteLine("last opened: " + Application.LastOpenedURL);
		if (GUI.Drawn.Count > 0) Console.WriteLine("gui: " + Flat(string.Join(" | ", GUI.Drawn)));
	}

	// Hidden by a transparent widget or panel, or on a page that is not the centred one.
	public static bool Seen(Transform T)
	{
		// Climbs from T to the root. Any UIRect with alpha at or below 0.01 hides it. When a
		// parent has UICenterOnChild, only its centredObject child is seen, so a level page beside
		// the centred one is not.
		for (; T != null; T = T.parent)
		{
			if (T.GetComponents<UIRect>().Any(R => R.alpha <= 0.01f)) return false;
			UICenterOnChild Pages = T.parent != null ? T.parent.GetComponent<UICenterOnChild>() : null;
			if (Pages != null && Pages.centeredObject != T.gameObject) return false;
		}
		return true;
	}

	public static void One(GameObject G)
	{
		// An object that is active itself but not active in the hierarchy prints "under a hidden
		// parent"; one inactive itself prints "hidden".
		Console.WriteLine(G.name + ": " + (G.activeInHierarchy ? "shown" : G.activeSelf ? "under a hidden parent" : "hidden") + ", position " + G.transform.position +
			", rotation " + G.transform.eulerAngles + ", layer " + LayerMask.LayerToName(G.layer) + ", tag " + G.tag);
		foreach (Component C in G.GetComponents<Component>())
		{
			if (C is Transform) continue;
			// Members declared on Object, Component and MonoBehaviour are dropped. Those declared
			// on Behaviour, such as enabled, are kept.
			Console.WriteLine("  " + C.GetType().Name + ": " + State(C, C.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
				.Where(M => M.DeclaringType != typeof(Object) && M.DeclaringType != typeof(Component) && M.DeclaringType != typeof(MonoBehaviour))));
		}
	}

	// The members that can be read, as "name=value"
	static string State(object O, IEnumerable<MemberInfo> Members)
	{
		// Read returns the NUL marker for members it cannot read, and those entries are dropped.
		// This removes methods, events, indexers, write-only properties and getters that throw.
		return string.Join(", ", Members.Select(M => M.Name + "=" + Read(O, M)).Where(S => !S.EndsWith("=\u0000")));
	}

	static string Read(object O, MemberInfo M)
	{
		FieldInfo F = M as FieldInfo;
		PropertyInfo P = M as PropertyInfo;
		try
		{
			if (F != null) return Text(F.GetValue(O));
			// Properties with index parameters are skipped because they cannot be read without
			// arguments.
			if (P != null && P.CanRead && P.GetIndexParameters().Length == 0) return Text(P.GetValue(O));
		}
		catch (Exception) { }
		return "\u0000";
	}

	static string Text(object V)
	{
		// A Unity object that has been destroyed converts to false and prints "null", even though
		// the reference is not null.
		if (V is Object) return (Object)V ? ((Object)V).name : "null";
		if (V == null) return "null";
		if (V is LayerMask) return ((LayerMask)V).value.ToString();
		// Floats get at most two decimals: 2 prints "2" and 0.333 prints "0.33".
		if (V is float) return ((float)V).ToString("0.##", CultureInfo.InvariantCulture);
		if (V is string) return "\"" + Flat((string)V) + "\"";
		// A struct that doesn't print itself, such as a particle system's emission module: its public state
		if (V.GetType().IsValueType && V.ToString() == V.GetType().ToString())
			return "{" + State(V, V.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)) + "}";
		// Strings are IEnumerable but are handled earlier, so they never reach this branch.
		if (V is IEnumerable)
		{
			string[] Items = ((IEnumerable)V).Cast<object>().Select(Text).ToArray();
			// Up to six items are printed in full; seven or more print as "[7 items]" and so on.
			return Items.Length <= 6 ? "[" + string.Join(" ", Items) + "]" : "[" + Items.Length + " items]";
		}
		return V.ToString();
	}

	public static string Flat(string S)
	{
		// Newlines become " / " so each entry stays on one printed line.
		return S.Replace("\n", " / ");
	}
}
