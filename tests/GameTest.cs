using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host does, from a fresh scene and an empty save folder, and plays it with the host's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", SaveFolder);
		Start();
	}

	/// <summary>Starts the game again on the same saves, as a second launch does.</summary>
	protected static void Start()
	{
		Engine.Reset();
		MainScene.Build();
		Engine.Frame();
	}

	protected static void Restart()
	{
		Engine.Quit();
		Start();
	}

	/// <summary>Runs host commands, one per argument.</summary>
	protected static void Do(params string[] Commands)
	{
		foreach (string Command in Commands) Assert.True(Program.Run(Command), Command);
	}

	protected static GameObject Obj(string Name) { return MainScene.Find(Name); }
	protected static T Get<T>(string Name) where T : Component { return Obj(Name).GetComponent<T>(); }
	protected static string Text(string Name) { return Get<UILabel>(Name).text; }

	/// <summary>What the host's show command prints.</summary>
	protected static string Shown(string Name = null)
	{
		TextWriter Original = Console.Out;
		StringWriter Output = new StringWriter();
		Console.SetOut(Output);
		try { Do(Name == null ? "show" : "show " + Name); }
		finally { Console.SetOut(Original); }
		return Output.ToString();
	}

	/// <summary>Menu to a free ride on a map, controls chosen, riding.</summary>
	protected static void FreeRide(int Map)
	{
		Do("tap Play", "tap FreeRide" + Map, "wait 3", "tap ChooseJoystick", "trigger Bike0Sensor Street" + Map);
	}

	/// <summary>Menu to a mission through the mission select.</summary>
	protected static void Mission(int Mode, int Id)
	{
		Do("tap Play", "tap Missions" + Mode, "wait 0.2", "tap Mission" + Mode + "_" + Id, "wait 3");
		if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.ControlSelect)) Do("tap ChooseJoystick");
	}

	/// <summary>The billing stand-in never reports a purchase or item data; a test raises its events by reflection.</summary>
	protected static void RaiseBilling(string EventName, params object[] Args)
	{
		Delegate Handler = (Delegate)typeof(GoogleIABAgent).GetField(EventName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		if (Handler != null) Handler.DynamicInvoke(Args);
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
	}
}
