// Stand-in for Unity's rendering and animation components; nothing is drawn, cameras only decide what is in view.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];
		public RenderTexture targetTexture;
		internal RenderTexture Source = new RenderTexture(1280, 720, 24), Destination = new RenderTexture(1280, 720, 24);

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Camera C in Engine.LiveComponents<Camera>()) if (C.isActiveAndEnabled && C.CompareTag("MainCamera")) return C;
				return null;
			}
		}

		public static Camera[] allCameras { get { return Engine.LiveComponents<Camera>().FindAll(C => C.isActiveAndEnabled).ToArray(); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 Local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float HalfHeight = orthographic ? orthographicSize : Mathf.Max(Local.z, 0.0001f) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(Local.x / (HalfHeight * aspect) * 0.5f + 0.5f, Local.y / HalfHeight * 0.5f + 0.5f, Local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 V = WorldToViewportPoint(position);
			return new Vector3(V.x * pixelWidth, V.y * pixelHeight, V.z);
		}

		internal bool Sees(Vector3 position, int layer)
		{
			if ((cullingMask & (1 << layer)) == 0) return false;
			Vector3 V = WorldToViewportPoint(position);
			float Far = layerCullDistances != null && layerCullDistances.Length > layer && layerCullDistances[layer] > 0f ? Mathf.Min(layerCullDistances[layer], farClipPlane) : farClipPlane;
			return V.z >= nearClipPlane && V.z <= Far && V.x >= 0f && V.x <= 1f && V.y >= 0f && V.y <= 1f;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; color = Color.white; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; foreach (KeyValuePair<string, object> P in source.Properties) Properties[P.Key] = P.Value; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public bool HasProperty(string name) { return Properties.ContainsKey(name); }
		public void SetFloat(string name, float value) { Properties[name] = value; }
		public float GetFloat(string name) { object V; return Properties.TryGetValue(name, out V) && V is float ? (float)V : 0f; }
		public void SetVector(string name, Vector4 value) { Properties[name] = value; }
		public Vector4 GetVector(string name) { object V; return Properties.TryGetValue(name, out V) && V is Vector4 ? (Vector4)V : Vector4.zero; }
		public void SetColor(string name, Color value) { Properties[name] = value; }
		public Color GetColor(string name) { object V; return Properties.TryGetValue(name, out V) && V is Color ? (Color)V : Color.white; }
		public void SetTexture(string name, Texture value) { Properties[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool HasOwnMaterial;

		public bool isVisible { get; internal set; }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		/// <summary>As in Unity, reading material gives this renderer its own copy of the shared one.</summary>
		public Material material
		{
			get
			{
				if (!HasOwnMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard")); HasOwnMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; HasOwnMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		readonly Color[] Pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			Pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) { Pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return Pixels[y * width + x]; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		/// <summary>The texture last copied into this one and the material it went through.</summary>
		public Texture BlitSource { get; internal set; }
		public Material BlitMaterial { get; internal set; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if (dest == null) return;
			dest.BlitSource = source;
			dest.BlitMaterial = mat;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = normals = new Vector3[0]; tangents = new Vector4[0]; triangles = new int[0]; colors = new Color[0]; uv = new Vector2[0]; }
		public void MarkDynamic() { }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds B = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 V in vertices) B.Encapsulate(V);
			bounds = B;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f, fadeSpeed = 3f;
		public Color color = Color.white;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}

	public class ParticleSystem : Component
	{
		bool Emitting = true, Playing = true;
		Color StartColor = Color.white;

		public bool isPlaying { get { return Playing; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		public void Play() { Playing = true; }
		public void Stop() { Playing = false; }
		public void Pause() { Playing = false; }
		public void Clear() { }

		public struct EmissionModule
		{
			readonly ParticleSystem System;
			internal EmissionModule(ParticleSystem system) { System = system; }
			public bool enabled { get { return System.Emitting; } set { System.Emitting = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem System;
			internal MainModule(ParticleSystem system) { System = system; }
			public MinMaxGradient startColor { get { return new MinMaxGradient(System.StartColor); } set { System.StartColor = value.color; } }
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
		readonly Dictionary<AvatarIKGoal, Vector4> IKWeights = new Dictionary<AvatarIKGoal, Vector4>();
		public bool applyRootMotion;

		public void SetFloat(string name, float value) { Parameters[name] = value; }
		public float GetFloat(string name) { object V; return Parameters.TryGetValue(name, out V) && V is float ? (float)V : 0f; }
		public void SetBool(string name, bool value) { Parameters[name] = value; }
		public bool GetBool(string name) { object V; return Parameters.TryGetValue(name, out V) && V is bool && (bool)V; }
		public void SetInteger(string name, int value) { Parameters[name] = value; }
		public int GetInteger(string name) { object V; return Parameters.TryGetValue(name, out V) && V is int ? (int)V : 0; }
		public void SetTrigger(string name) { Parameters[name] = true; }

		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { Vector4 W = GetWeights(goal); W.x = value; IKWeights[goal] = W; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { Vector4 W = GetWeights(goal); W.y = value; IKWeights[goal] = W; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return GetWeights(goal).x; }
		public float GetIKRotationWeight(AvatarIKGoal goal) { return GetWeights(goal).y; }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		Vector4 GetWeights(AvatarIKGoal goal) { Vector4 W; return IKWeights.TryGetValue(goal, out W) ? W : Vector4.zero; }
	}
}
