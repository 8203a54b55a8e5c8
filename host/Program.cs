/*
 * Runs the game from a script read on standard input. Main resets the Engine, builds the scene and
 * runs one frame, then echoes each non-blank line that does not start with "#" and hands it to
 * Run. Run maps the first word to a player action or a check, then runs one frame unless the
 * command was wait, show or an unknown word. The Dragging set carries drag state from one command
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the game and plays the player's part from commands read one per line; see Run for the commands.
/// </summary>
public static class Program
{
	/// <summary>
	/// These are the objects sent OnDragStart that have not yet had a release. Because it is a set,
	/// repeated drags on one object send OnDragStart only once.
	/// </summary>
	static readonly HashSet<GameObject> Dragging = new HashSet<GameObject>();

	static void Main()
	{
		Engine.Reset();
		MainScene.Build();
		Engine.Frame();
		// End of input falls through to Engine.Quit. The quit command returns early because Run
		// has already called Engine.Quit.
		for (string Line; (Line = Console.ReadLine()) != null;)
		{
			Line = Line.Trim();
			if (Line == "" || Line.StartsWith("#")) continue;
			Console.WriteLine("> " + Line);
			try
			{
				if (!Run(Line)) return;
			}
			catch (Exception E)
			{
				// The error is printed and the next line is still read, so one failing command
				// does not end the script.
				Console.WriteLine("error: " + E.Message);
			}
		}
		Engine.Quit();
	}

	static float F(string S)
	{
		// The invariant culture makes "0.5" parse the same way under any system locale.
		return float.Parse(S, CultureInfo.InvariantCulture);
	}

	static GameObject Find(string Name)
	{
		GameObject G = MainScene.Find(Name);
		if (G == null) throw new Exception("no object named " + Name);
		return G;
	}

	// A touch reaches an object that is seen and not under a later-drawn touch-blocking collider (an overlay or the popup).
	static GameObject Touched(string Name)
	{
		GameObject G = Find(Name);
		bool Covered = false;
		// Walks from G up to the root. At each level it checks the siblings after it: if G is
		// child 2 of 4 and child 3 is active with a BoxCollider, G counts as covered.
		for (Transform T = G.transform; T.parent != null; T = T.parent)
			for (int i = T.GetSiblingIndex() + 1; i < T.parent.childCount; i++)
				Covered |= T.parent.GetChild(i).gameObject.activeInHierarchy && T.parent.GetChild(i).GetComponent<BoxCollider>() != null;
		if (!G.activeInHierarchy || !Show.Seen(G.transform) || Covered) throw new Exception(Name + " is not shown" + (Covered ? " (covered)" : ""));
		return G;
	}

	/// <summary>Runs one command, then one frame (not after wait and show); false after quit.</summary>
	public static bool Run(string Line)
	{
		string[] A = Line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Rest is everything after the first space, trimmed. For "menu Car Flip Over" it is "Car
		// Flip Over".
		string Rest = A.Length > 1 ? Line.Substring(Line.IndexOf(' ') + 1).Trim() : "";
		GameObject G;
		switch (A[0])
		{
			// Wait hands the seconds to Engine.Run, and both wait and show return before the extra
			// frame at the end.
			case "wait": Engine.Run(F(A[1])); return true;
			case "show": if (A.Length > 1) Show.One(Find(A[1])); else Show.All(); return true;
			case "quit": Engine.Quit(); return false;
			case "tap": Touched(A[1]).SendMessage("OnClick"); break;
			case "press": Touched(A[1]).SendMessage("OnPress", true); break;
			case "release":
				// Release uses Find, not Touched, so it still reaches an object that has since
				// been hidden or covered.
				G = Find(A[1]);
				G.SendMessage("OnPress", false);
				if (Dragging.Remove(G)) G.SendMessage("OnDragEnd");
				break;
			case "drag":
				G = Touched(A[1]);
				// Only the first drag on an object sends OnDragStart. Every drag sends OnDrag with
				// the x and y given after the name.
				if (Dragging.Add(G)) G.SendMessage("OnDragStart");
				G.SendMessage("OnDrag", new Vector2(F(A[2]), F(A[3])));
				break;
			case "key":
			// The key name is matched ignoring case; key holds the key down and unkey lets it go.
			case "unkey": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), A[1], true), A[0] == "key"); break;
			case "axis": Input.SetAxis(A[1], F(A[2])); break;
			// "plug a, b" sets the names to "a" and "b"; empty entries left by stray commas are
			// dropped.
			case "plug": Input.SetJoystickNames(Rest.Split(',').Select(S => S.Trim()).Where(S => S != "").ToArray()); break;
			case "unplug": Input.SetJoystickNames(); break;
			case "touches": Input.touchCount = int.Parse(A[1]); break;
			case "tilt": Input.acceleration = new Vector3(F(A[1]), F(A[2]), F(A[3])); break;
			case "click": Input.Click(new Vector3(F(A[1]), F(A[2]), 0)); break;
			case "gui": GUI.Press(Rest); break;
			case "trigger":
			case "untrigger": Engine.Trigger(Find(A[1]), Find(A[2]), A[0] == "trigger"); break;
			case "hit": Engine.Collide(Find(A[1]), Find(A[2]), F(A[3]), true); break;
			case "unhit": Engine.Collide(Find(A[1]), Find(A[2]), 0, false); break;
			case "move": Find(A[1]).transform.position = new Vector3(F(A[2]), F(A[3]), F(A[4])); break;
			case "menu":
				// The entry is Rest with the object name cut off: "menu Car Flip Over" asks for
				// "Flip Over".
				if (!Engine.RunContextMenu(Find(A[1]), Rest.Substring(A[1].Length).Trim())) Console.WriteLine("no such menu entry");
				break;
			case "pause":
			case "resume": Engine.Pause(A[0] == "pause"); break;
			// An unknown word prints a message and returns without running a frame.
			default: Console.WriteLine("unknown command " + A[0]); return true;
		}
		Engine.Frame();
		return true;
	}
}
