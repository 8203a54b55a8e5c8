// Stand-in for Unity's scene loading and navigation mesh: scenes are builders the host registers, the navigation mesh covers the whole world.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Mode is ignored and the build is immediate, unlike Unity's multi-frame load.
	/// </summary>
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		public static void RegisterScene(string name, Action build) { Scenes[name] = build; }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Action Build;
			if (!Scenes.TryGetValue(sceneName, out Build)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded."); return null; }
			Engine.BuildScene(Build);
			return new AsyncOperation { isDone = true };
		}

		internal static void Reset() { Scenes.Clear(); }
	}
}

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// Succeeds at the source point, ignoring maxDistance; Unity returns false far from the
			// mesh.
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
