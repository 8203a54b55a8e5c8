// Stand-in for Unity's immediate-mode GUI: it records what OnGUI draws, and where it draws buttons, and reports a button pressed when the host names it.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text;
		public GUIContent() { text = string.Empty; }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState { public Color textColor = Color.black; }

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(string styleName) { }
		/// <summary>
		/// This is a guess, not Unity's font measurement: "ab\nc" at fontSize 0 uses 13, giving 13
		/// wide (2*13*0.5) and 31.2 high (2*13*1.2).
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] Lines = (content.text ?? string.Empty).Split('\n');
			int Widest = 0;
			foreach (string Line in Lines) Widest = Mathf.Max(Widest, Line.Length);
			float Size = fontSize > 0 ? fontSize : 13;
			return new Vector2(Widest * Size * 0.5f, Lines.Length * Size * 1.2f);
		}
	}

	public class GUISkin
	{
		public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
	}

	public static class GUI
	{
		static readonly List<string> Pressed = new List<string>(), Claimed = new List<string>();
		static readonly List<string> Drawing = new List<string>();
		public static readonly GUISkin skin = new GUISkin();
		/// <summary>The texts drawn by the last OnGUI pass; a button as "[text] at (x, y)".</summary>
		public static readonly List<string> Drawn = new List<string>();

		public static void Press(string text) { Pressed.Add(text); }

		public static void Label(Rect position, string text, GUIStyle style) { Drawing.Add(text); }
		public static void Box(Rect position, GUIContent content) { if (!string.IsNullOrEmpty(content.text)) Drawing.Add(content.text); }
		/// <summary>
		/// True comes from Press, not from a click as in Unity, and only for the first button with
		/// that text in a pass.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Drawing.Add(string.Format(CultureInfo.InvariantCulture, "[{0}] at ({1:0}, {2:0})", text, position.x, position.y));
			if (!Pressed.Contains(text) || Claimed.Contains(text)) return false;
			Claimed.Add(text);
			return true;
		}

		internal static void BeginPass() { Drawing.Clear(); Claimed.Clear(); }
		internal static void EndPass()
		{
			Drawn.Clear();
			Drawn.AddRange(Drawing);
			Pressed.RemoveAll(Claimed.Contains);
		}

		internal static void Reset() { Pressed.Clear(); Claimed.Clear(); Drawing.Clear(); Drawn.Clear(); }
	}
}
