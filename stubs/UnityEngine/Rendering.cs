// Stand-in for Unity's rendering and animation components; nothing is drawn, cameras only decide what is in view.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];
		internal RenderTexture Source = new RenderTexture(1280, 720, 24), Destination = new RenderTexture(1280, 720, 24);

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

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

	public class Material : Object
	{
		public Texture mainTexture;
		readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		internal Material() { color = Color.white; }
		public Material(Material source) { mainTexture = source.mainTexture; name = source.name; foreach (KeyValuePair<string, object> P in source.Properties) Properties[P.Key] = P.Value; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetFloat(string name, float value) { Properties[name] = value; }
		public float GetFloat(string name) { object V; return Properties.TryGetValue(name, out V) && V is float ? (float)V : 0f; }
		public void SetVector(string name, Vector4 value) { Properties[name] = value; }
		public Vector4 GetVector(string name) { object V; return Properties.TryGetValue(name, out V) && V is Vector4 ? (Vector4)V : Vector4.zero; }
		public void SetColor(string name, Color value) { Properties[name] = value; }
		public Color GetColor(string name) { object V; return Properties.TryGetValue(name, out V) && V is Color ? (Color)V : Color.white; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool HasOwnMaterial;

		public bool isVisible { get; internal set; }
		/// <summary>As in Unity, reading material gives this renderer its own copy of the shared one.</summary>
		public Material material
		{
			get
			{
				if (!HasOwnMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); HasOwnMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; HasOwnMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
		/// <summary>
		/// Does nothing; Unity copies the given screen rectangle into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>
		/// Returns an empty array; Unity returns the encoded PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public void Clear() { vertices = normals = new Vector3[0]; tangents = new Vector4[0]; triangles = new int[0]; colors = new Color[0]; uv = new Vector2[0]; }
		public void MarkDynamic() { }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public class LensFlare : Behaviour { }

	public class ParticleSystem : Component
	{
		bool Emitting = true;
		Color StartColor = Color.white;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }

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
		/// <summary>
		/// Values passed to this and the IK setters below are dropped; Unity's Animator stores them
		/// and drives the rig from them.
		/// </summary>
		public void SetFloat(string name, float value) { }
		public void SetBool(string name, bool value) { }

		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
	}
}
