// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int NextId;
		internal readonly int Id = ++NextId;
		internal bool Destroyed;
		string ObjectName = string.Empty;

		public virtual string name { get { return ObjectName; } set { ObjectName = value; } }
		/// <summary>
		/// The type part is the short type name here, such as GameObject, whereas Unity prints the
		/// full name, such as UnityEngine.GameObject.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.Destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o == null ? IsNull(this) : ReferenceEquals(this, o); }
		public override int GetHashCode() { return Id; }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj, float t = 0f) { Engine.DestroyLater(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so assets go to Engine.DestroyNow like any other
		/// object; Unity refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }
		/// <summary>
		/// Empty in this stub; Unity keeps the target alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object { T[] Found = FindObjectsOfType<T>(); return Found.Length > 0 ? Found[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> Found = new List<Object>();
			foreach (GameObject Go in Engine.SceneObjects())
			{
				if (!Go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) Found.Add(Go);
				foreach (Component C in Go.Components) if (type.IsInstanceOfType(C)) Found.Add(C);
			}
			return Found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal bool ActiveSelf = true;
		internal bool IsAsset;
		readonly Transform SelfTransform;
		string Tag = "Untagged";

		public int layer;
		public string tag { get { return Tag; } set { Tag = value ?? "Untagged"; } }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			SelfTransform = new Transform();
			Engine.Attach(this, SelfTransform);
			Engine.Register(this);
			foreach (Type T in components) AddComponent(T);
		}

		public Transform transform { get { return SelfTransform; } }
		public bool activeSelf { get { return ActiveSelf; } }
		public bool activeInHierarchy { get { return ActiveSelf && (SelfTransform.parent == null || SelfTransform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { Engine.SetActive(this, value); }
		/// <summary>
		/// Compares the strings only; Unity also logs an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return Tag == tag; }

		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type) { foreach (Component C in Components) if (type.IsInstanceOfType(C)) return C; return null; }
		public T GetComponent<T>() { foreach (Component C in Components) if (C is T) return (T)(object)C; return default(T); }
		public T[] GetComponents<T>() { List<T> Found = new List<T>(); foreach (Component C in Components) if (C is T) Found.Add((T)(object)C); return Found.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { T[] Found = GetComponentsInChildren<T>(includeInactive); return Found.Length > 0 ? Found[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> Found = new List<T>();
			Collect(SelfTransform, includeInactive, Found);
			return Found.ToArray();
		}
		static void Collect<T>(Transform T0, bool includeInactive, List<T> Found)
		{
			if (!includeInactive && !T0.gameObject.activeInHierarchy) return;
			foreach (Component C in T0.gameObject.Components) if (C is T) Found.Add((T)(object)C);
			for (int i = 0; i < T0.childCount; i++) Collect(T0.GetChild(i), includeInactive, Found);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform T0 = SelfTransform; T0 != null; T0 = T0.parent)
			{
				T Found = T0.gameObject.GetComponent<T>();
				if (Found != null) return Found;
			}
			return default(T);
		}

		/// <summary>
		/// options is ignored; Unity logs an error under RequireReceiver when no method receives
		/// the message.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Engine.Send(this, methodName, value); }
	}

	public class Component : Object
	{
		internal GameObject Owner;

		public GameObject gameObject { get { return Owner; } }
		public Transform transform { get { return Owner.transform; } }
		public override string name { get { return Owner != null ? Owner.name : base.name; } set { if (Owner != null) Owner.name = value; else base.name = value; } }
		public string tag { get { return Owner.tag; } set { Owner.tag = value; } }
		public bool CompareTag(string tag) { return Owner.CompareTag(tag); }
		public T GetComponent<T>() { return Owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return Owner.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return Owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool Enabled = true;
		public bool enabled { get { return Enabled; } set { Engine.SetEnabled(this, value); } }
		public bool isActiveAndEnabled { get { return Enabled && Owner != null && Owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour Owner;
		internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
		internal object Waiting;
		internal int WaitFrame;
		internal float WaitUntil;
		internal bool Done;
	}

	public sealed class WaitForSeconds { internal float Seconds; public WaitForSeconds(float seconds) { Seconds = seconds; } }
	public sealed class WaitForEndOfFrame { }
	public sealed class WaitForFixedUpdate { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float WaitEnd;
		public WaitForSecondsRealtime(float time) { WaitEnd = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < WaitEnd; } }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	/// <summary>
	/// Only RequireReceiver is declared; Unity also has DontRequireReceiver.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0 }
	public enum Space { World = 0, Self = 1 }
}
