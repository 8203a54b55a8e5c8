// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Debug, PlayerPrefs, JsonUtility and LayerMask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class Time
	{
		static float Scale = 1f, FixedDelta = 0.02f;
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return Scale; } set { Scale = Mathf.Max(0f, value); } }
		public static float fixedDeltaTime { get { return FixedDelta; } set { FixedDelta = Mathf.Max(0.0001f, value); } }

		internal static void Reset()
		{
			Scale = 1f; FixedDelta = 0.02f;
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			realtimeSinceStartup += dt;
			unscaledDeltaTime = dt;
			deltaTime = dt * Scale;
			time += deltaTime;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), WasHeld = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		static readonly HashSet<string> ButtonsDown = new HashSet<string>(), ButtonsWereHeld = new HashSet<string>();
		static string[] Joysticks = new string[0];
		static bool ClickPending, MouseUp;

		public static int touchCount { get; set; }
		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }

		public static void SetKey(KeyCode key, bool held) { if (held) Held.Add(key); else Held.Remove(key); }
		public static void SetAxis(string name, float value) { Axes[name] = value; }
		public static void SetJoystickNames(params string[] names) { Joysticks = names ?? new string[0]; }
		public static void Click(Vector3 screenPoint) { mousePosition = screenPoint; ClickPending = true; }

		public static bool GetKey(KeyCode key) { return Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
		/// <summary>
		/// An unknown name gives 0 here; Unity throws an ArgumentException for an axis that is not
		/// set up in the input settings.
		/// </summary>
		public static float GetAxis(string axisName) { float V; return Axes.TryGetValue(axisName, out V) ? V : 0f; }
		/// <summary>
		/// Gives the same value as GetAxis; in Unity, GetAxis can be smoothed while GetAxisRaw is
		/// not.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
		public static bool GetButtonDown(string buttonName) { return ButtonsDown.Contains(buttonName); }
		public static string[] GetJoystickNames() { return (string[])Joysticks.Clone(); }
		/// <summary>
		/// Only button 0 is tracked, and only through Click; Unity reports the release of every
		/// mouse button.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return button == 0 && MouseUp; }

		internal static void BeginFrame()
		{
			Down.Clear();
			foreach (KeyCode K in Held) if (!WasHeld.Contains(K)) Down.Add(K);
			ButtonsDown.Clear();
			foreach (KeyValuePair<string, float> Axis in Axes) if (Axis.Value != 0f && !ButtonsWereHeld.Contains(Axis.Key)) ButtonsDown.Add(Axis.Key);
			ButtonsWereHeld.Clear();
			foreach (KeyValuePair<string, float> Axis in Axes) if (Axis.Value != 0f) ButtonsWereHeld.Add(Axis.Key);
			MouseUp = ClickPending;
			ClickPending = false;
		}

		internal static void EndFrame()
		{
			WasHeld.Clear();
			WasHeld.UnionWith(Held);
			MouseUp = false;
		}

		internal static void Reset()
		{
			Held.Clear(); WasHeld.Clear(); Down.Clear(); Axes.Clear(); ButtonsDown.Clear(); ButtonsWereHeld.Clear();
			Joysticks = new string[0];
			touchCount = 0;
			acceleration = new Vector3(0f, 0f, -1f);
			mousePosition = Vector3.zero;
			ClickPending = MouseUp = false;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static int sleepTimeout { get; set; }
		internal static void Reset() { width = 1280; height = 720; dpi = 320f; sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback Handler;

		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		public static string identifier { get; set; }
		public static string persistentDataPath
		{
			get
			{
				// The folder comes from GAME_DATA_PATH or the local application-data folder,
				// unlike Unity, which derives it from the platform and the product's company and
				// name.
				string Path0 = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(Path0)) Path0 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MotorbikeGame");
				return Path0;
			}
		}
		/// <summary>The address last opened with OpenURL.</summary>
		public static string LastOpenedURL { get; private set; }

		public static void OpenURL(string url)
		{
			// Records and prints the address instead of opening it as Unity does.
			LastOpenedURL = url;
			Console.WriteLine("OpenURL: " + url);
		}

		public static void RegisterLogCallback(LogCallback handler) { Handler = handler; }

		internal static void Reset()
		{
			targetFrameRate = -1;
			runInBackground = false;
			identifier = "com.example.motorbike";
			Handler = null;
			LastOpenedURL = null;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static void Write(LogType type, string message, string trace)
		{
			Console.WriteLine((type == LogType.Log ? string.Empty : type + ": ") + message);
			if (Application.Handler != null) Application.Handler(message, trace, type);
		}

		static string Trace() { return string.Join("\n", Environment.StackTrace.Split('\n').Skip(3).Take(6)).Trim(); }

		public static void Log(object message) { Write(LogType.Log, Convert.ToString(message), Trace()); }
		/// <summary>
		/// The context object is dropped; Unity uses it to highlight that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, Convert.ToString(message), Trace()); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, Convert.ToString(message), Trace()); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Store
		{
			get
			{
				if (Values == null)
					Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) : new Dictionary<string, string[]>();
				return Values;
			}
		}

		static string Get(string key, string kind) { string[] V; return Store.TryGetValue(key, out V) && V[0] == kind ? V[1] : null; }

		public static void SetInt(string key, int value) { Store[key] = new[] { "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture) }; }
		public static void SetFloat(string key, float value) { Store[key] = new[] { "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) }; }
		public static void SetString(string key, string value) { Store[key] = new[] { "string", value }; }
		public static int GetInt(string key, int defaultValue = 0) { string V = Get(key, "int"); return V == null ? defaultValue : int.Parse(V, System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { string V = Get(key, "float"); return V == null ? defaultValue : float.Parse(V, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
		}

		internal static void Reset() { Values = null; }
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj, bool prettyPrint = false)
		{
			return obj == null ? string.Empty : Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			object Result = CreateInstance(type);
			FromJsonOverwrite(json, Result);
			return Result;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonObject Node = JsonNode.Parse(json) as JsonObject;
			if (Node != null) ReadFields(Node, objectToOverwrite);
		}

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			foreach (ConstructorInfo C in type.GetConstructors())
				if (C.GetParameters().All(P => P.IsOptional)) return C.Invoke(C.GetParameters().Select(P => P.DefaultValue).ToArray());
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		static JsonNode Write(object value)
		{
			if (value == null) return null;
			Type T = value.GetType();
			if (T.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
			if (value is bool) return JsonValue.Create((bool)value);
			if (value is string) return JsonValue.Create((string)value);
			if (T.IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
			if (value is IList)
			{
				JsonArray Array0 = new JsonArray();
				foreach (object Item in (IList)value) Array0.Add(Write(Item));
				return Array0;
			}
			JsonObject Obj = new JsonObject();
			// Fields holding UnityEngine objects are left out by Fields; Unity writes them as
			// instance IDs.
			foreach (FieldInfo F in Fields(T)) Obj[F.Name] = Write(F.GetValue(value));
			return Obj;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			return Engine.SerializedFields(type).Where(F => !typeof(Object).IsAssignableFrom(F.FieldType));
		}

		static void ReadFields(JsonObject node, object target)
		{
			foreach (FieldInfo F in Fields(target.GetType()))
			{
				JsonNode Value;
				if (node.TryGetPropertyValue(F.Name, out Value) && Value != null) F.SetValue(target, Read(Value, F.FieldType));
			}
		}

		static object Read(JsonNode node, Type type)
		{
			if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
			if (type == typeof(string)) return node.GetValue<string>();
			if (type == typeof(bool)) return node.GetValue<bool>();
			if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				JsonArray Items = node.AsArray();
				Array Result = Array.CreateInstance(type.GetElementType(), Items.Count);
				for (int i = 0; i < Items.Count; i++) Result.SetValue(Read(Items[i], type.GetElementType()), i);
				return Result;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				IList Result = (IList)Activator.CreateInstance(type);
				foreach (JsonNode Item in node.AsArray()) Result.Add(Read(Item, type.GetGenericArguments()[0]));
				return Result;
			}
			object Obj = CreateInstance(type);
			ReadFields(node.AsObject(), Obj);
			return Obj;
		}
	}

	public struct LayerMask
	{
		static readonly string[] Names = new string[32];
		int Mask;

		public int value { get { return Mask; } set { Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { Mask = intVal }; }

		public static void SetLayerName(int layer, string name) { Names[layer] = name; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Names[layer] ?? string.Empty : string.Empty; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }

		internal static void Reset()
		{
			Array.Clear(Names, 0, Names.Length);
			Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI";
		}
	}
}
