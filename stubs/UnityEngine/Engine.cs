// Stand-in for the Unity player loop: object lifecycle, messages, coroutines, Instantiate, Destroy and frames. Its public members are the entry the host and the tests drive it through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class State
		{
			public bool Awoken, Live, Started, PendingStart;
		}

		static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Component> AllComponents = new List<Component>();
		static readonly Dictionary<Component, State> States = new Dictionary<Component, State>();
		static readonly List<Component> PendingStarts = new List<Component>();
		static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> MethodCache = new Dictionary<string, MethodInfo>();
		static List<GameObject> Building;
		static float FixedAccumulator;

		public static event Action Resetting;

		#region Entry
		public static void Reset()
		{
			foreach (GameObject Go in Objects.ToList()) MarkDestroyed(Go);
			Objects.Clear();
			AllComponents.Clear();
			States.Clear();
			PendingStarts.Clear();
			Coroutines.Clear();
			PendingDestroys.Clear();
			Building = null;
			FixedAccumulator = 0f;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Screen.Reset();
			Application.Reset();
			LayerMask.Reset();
			PlayerPrefs.Reset();
			SceneManagement.SceneManager.Reset();
			if (Resetting != null) Resetting();
		}

		public static void BuildScene(Action build)
		{
			List<GameObject> Outer = Building;
			Building = new List<GameObject>();
			List<GameObject> Created = Building;
			try { build(); }
			finally { Building = Outer; }
			// Objects made inside another build wait for that build's end.
			if (Outer != null) { Outer.AddRange(Created); return; }
			foreach (GameObject Go in Created)
			{
				if (Go.Destroyed || Go.IsAsset || !Go.activeInHierarchy) continue;
				foreach (Component C in Go.Components.ToList()) Awaken(C);
			}
		}

		public static void MakePrefab(GameObject root)
		{
			foreach (Transform T in Walk(root.transform))
			{
				T.gameObject.IsAsset = true;
				Objects.Remove(T.gameObject);
				if (Building != null) Building.Remove(T.gameObject);
				foreach (Component C in T.gameObject.Components) { AllComponents.Remove(C); States.Remove(C); }
			}
		}

		public static void Frame()
		{
			// Each frame is given a fixed length, 1/targetFrameRate or 1/60 when no positive rate
			// is set, whereas Unity measures how long a frame really took.
			Step(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
		}

		public static void Run(float seconds)
		{
			float End = Time.realtimeSinceStartup + seconds - 0.0001f;
			do { Frame(); } while (Time.realtimeSinceStartup < End);
		}

		public static void Trigger(GameObject a, GameObject b, bool enter)
		{
			// Messages go out even when an object has no Collider and neither has a Rigidbody,
			// unlike Unity, where a trigger contact needs colliders on both and a Rigidbody on at
			// least one.
			if (!CanTouch(a) || !CanTouch(b)) return;
			string Message = enter ? "OnTriggerEnter" : "OnTriggerExit";
			SendToBody(a, Message, b.GetComponent<Collider>());
			SendToBody(b, Message, a.GetComponent<Collider>());
		}

		public static void Collide(GameObject a, GameObject b, float speed, bool enter)
		{
			// No Rigidbody is required here either, whereas Unity reports collisions only when a
			// non-kinematic Rigidbody is involved.
			if (!CanTouch(a) || !CanTouch(b)) return;
			Vector3 Direction = (a.transform.position - b.transform.position).normalized;
			if (Direction == Vector3.zero) Direction = Vector3.forward;
			string Message = enter ? "OnCollisionEnter" : "OnCollisionExit";
			SendToBody(a, Message, new Collision(b, Direction * speed));
			SendToBody(b, Message, new Collision(a, -Direction * speed));
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static bool RunContextMenu(GameObject go, string entry)
		{
			foreach (Component C in go.Components.ToList())
			{
				foreach (MethodInfo M in C.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ContextMenu Menu = M.GetCustomAttribute<ContextMenu>();
					if (Menu != null && Menu.menuItem == entry) { Invoke(C, M, null); return true; }
				}
			}
			return false;
		}
		#endregion

		#region Frame
		static void Step(float dt)
		{
			Time.BeginFrame(dt);
			Input.BeginFrame();
			RunStarts();

			FixedAccumulator += Time.deltaTime;
			float FrameDelta = Time.deltaTime;
			int Steps = 0;
			while (FixedAccumulator >= Time.fixedDeltaTime && Steps++ < 10)
			{
				FixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime, LiveComponents<Rigidbody>(), LiveComponents<WheelCollider>());
				ResumeCoroutines(C => C.Waiting is WaitForFixedUpdate);
				Time.deltaTime = FrameDelta;
			}
			// At most ten fixed steps run per frame, and any time still owed is dropped, whereas
			// Unity bounds catch-up by Time.maximumDeltaTime instead.
			if (Steps > 10) FixedAccumulator = 0f;

			CallAll("Update");
			ResumeCoroutines(IsReady);
			// Sent every frame with layer 0, unlike Unity, which calls OnAnimatorIK only for
			// Animator layers with IK Pass turned on.
			foreach (Animator A in LiveComponents<Animator>()) if (A.isActiveAndEnabled) Send(A.gameObject, "OnAnimatorIK", 0);
			CallAll("LateUpdate");
			RunDestroys();
			Render();
			GUI.BeginPass();
			// OnGUI runs once per frame here, while Unity calls it for several events each frame,
			// such as layout, repaint and input.
			CallAll("OnGUI");
			GUI.EndPass();
			ResumeCoroutines(C => C.Waiting is WaitForEndOfFrame);
			Input.EndFrame();
		}

		static void RunStarts()
		{
			while (true)
			{
				List<Component> Ready = PendingStarts.Where(C => States.ContainsKey(C) && States[C].Live).ToList();
				if (Ready.Count == 0) return;
				foreach (Component C in Ready)
				{
					PendingStarts.Remove(C);
					State S;
					if (!States.TryGetValue(C, out S) || S.Started || !S.Live) continue;
					S.Started = true;
					Call(C, "Start");
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (Component C in AllComponents.ToArray())
			{
				State S;
				if (C is MonoBehaviour && States.TryGetValue(C, out S) && S.Live && S.Started) Call(C, message);
			}
		}

		static void Render()
		{
			List<Camera> Cameras = LiveComponents<Camera>().Where(C => C.isActiveAndEnabled).ToList();
			// Send skips only destroyed components, so a disabled image effect still gets
			// OnRenderImage, which Unity calls only on enabled ones.
			foreach (Camera Cam in Cameras) Send(Cam.gameObject, "OnRenderImage", new object[] { Cam.Source, Cam.Destination });
			foreach (Renderer R in LiveComponents<Renderer>())
			{
				// Visibility is judged at the renderer's position alone, whereas Unity uses its
				// bounds and also counts Scene view cameras.
				bool Visible = R.enabled && Cameras.Any(Cam => Cam.Sees(R.transform.position, R.gameObject.layer));
				if (Visible == R.isVisible) continue;
				R.isVisible = Visible;
				Send(R.gameObject, Visible ? "OnBecameVisible" : "OnBecameInvisible", null);
			}
		}

		internal static List<T> LiveComponents<T>() where T : Component
		{
			List<T> Found = new List<T>();
			foreach (Component C in AllComponents) if (C is T && C.Owner.activeInHierarchy) Found.Add((T)C);
			return Found;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return Objects.ToArray(); }
		#endregion

		#region Lifecycle
		internal static void Register(GameObject go)
		{
			Objects.Add(go);
			if (Building != null) Building.Add(go);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.Owner = go;
			go.Components.Add(c);
			if (go.IsAsset) return;
			AllComponents.Add(c);
			States[c] = new State();
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent Required in type.GetCustomAttributes<RequireComponent>(true))
				if (go.GetComponent(Required.m_Type0) == null) AddComponent(go, Required.m_Type0);
			Component C = (Component)Activator.CreateInstance(type, true);
			Attach(go, C);
			// While a scene build runs, Awake is not called here, whereas Unity's AddComponent
			// runs it before returning.
			if (Building == null && !go.IsAsset && go.activeInHierarchy) Awaken(C);
			return C;
		}

		static void Awaken(Component c)
		{
			State S;
			if (c.Destroyed || !States.TryGetValue(c, out S) || S.Awoken) return;
			S.Awoken = true;
			Call(c, "Awake");
			UpdateLive(c);
		}

		static bool ShouldBeLive(Component c)
		{
			Behaviour B = c as Behaviour;
			return !c.Destroyed && c.Owner.activeInHierarchy && (B == null || B.Enabled);
		}

		static void UpdateLive(Component c)
		{
			State S;
			if (!States.TryGetValue(c, out S) || !S.Awoken) return;
			bool Live = ShouldBeLive(c);
			if (Live == S.Live) return;
			S.Live = Live;
			if (Live)
			{
				if (!S.Started && !S.PendingStart && c is MonoBehaviour) { S.PendingStart = true; PendingStarts.Add(c); }
				Call(c, "OnEnable");
			}
			else Call(c, "OnDisable");
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.Enabled == value) return;
			b.Enabled = value;
			UpdateLive(b);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.ActiveSelf == value) return;
			go.ActiveSelf = value;
			RefreshHierarchy(go.transform);
		}

		static void RefreshHierarchy(Transform root)
		{
			if (root.gameObject.IsAsset || Building != null) return;
			foreach (Transform T in Walk(root).ToList())
			{
				GameObject Go = T.gameObject;
				if (Go.Destroyed) continue;
				bool Active = Go.activeInHierarchy;
				if (!Active) StopCoroutines(Go);
				foreach (Component C in Go.Components.ToList())
				{
					State S;
					if (!States.TryGetValue(C, out S)) continue;
					if (Active && !S.Awoken) Awaken(C);
					else UpdateLive(C);
				}
			}
		}

		internal static void Reparent(Transform t, Transform parent)
		{
			if (t.Parent != null) t.Parent.Children.Remove(t);
			t.Parent = parent;
			if (parent != null) parent.Children.Add(t);
			RefreshHierarchy(t);
		}

		internal static IEnumerable<Transform> Walk(Transform root)
		{
			yield return root;
			foreach (Transform Child in root.Children.ToArray())
				foreach (Transform T in Walk(Child)) yield return T;
		}
		#endregion

		#region Messages
		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string Key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo Found;
			if (MethodCache.TryGetValue(Key, out Found)) return Found;
			for (Type T = type; T != null && Found == null && T != typeof(MonoBehaviour); T = T.BaseType)
			{
				foreach (MethodInfo M in T.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int Count = M.GetParameters().Length;
					if (M.Name == name && (Count == argCount || (Count == 0 && argCount == 1) || (Count == 1 && argCount == 0 && M.GetParameters()[0].IsOptional))) { Found = M; if (Count == argCount) break; }
				}
			}
			MethodCache[Key] = Found;
			return Found;
		}

		static void Call(Component c, string name)
		{
			MethodInfo M = FindMethod(c.GetType(), name, 0);
			if (M != null) Invoke(c, M, null);
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			ParameterInfo[] Params = m.GetParameters();
			if (Params.Length == 0) args = null;
			else if (args == null || args.Length < Params.Length) args = Params.Select((P, i) => args != null && i < args.Length ? args[i] : P.DefaultValue).ToArray();
			try
			{
				object Result = m.Invoke(c, args);
				IEnumerator Routine = Result as IEnumerator;
				if (Routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, Routine);
				return Result;
			}
			catch (TargetInvocationException E)
			{
				Debug.LogException(E.InnerException);
				return null;
			}
		}

		internal static void Send(GameObject go, string name, object value)
		{
			object[] Args = value is object[] ? (object[])value : new[] { value };
			foreach (Component C in go.Components.ToList())
			{
				if (!(C is MonoBehaviour) || C.Destroyed) continue;
				MethodInfo M = FindMethod(C.GetType(), name, Args.Length);
				if (M != null) Invoke(C, M, Args);
			}
		}

		static void Broadcast(string name, object value)
		{
			foreach (GameObject Go in Objects.ToArray()) if (!Go.Destroyed && Go.activeInHierarchy) Send(Go, name, value);
		}

		static bool CanTouch(GameObject go)
		{
			Collider Col = go.GetComponent<Collider>();
			Rigidbody Body = Col != null ? Col.attachedRigidbody : null;
			return go.activeInHierarchy && (Col == null || Col.enabled) && (Body == null || Body.detectCollisions);
		}

		static void SendToBody(GameObject go, string name, object value)
		{
			Send(go, name, value);
			Collider Col = go.GetComponent<Collider>();
			Rigidbody Body = Col != null ? Col.attachedRigidbody : go.GetComponentInParent<Rigidbody>();
			if (Body != null && Body.gameObject != go) Send(Body.gameObject, name, value);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine C = new Coroutine { Owner = owner };
			C.Routines.Push(routine);
			Coroutines.Add(C);
			Advance(C);
			return C;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine C in Coroutines) if (C.Owner == owner) C.Done = true;
		}

		static void StopCoroutines(GameObject go)
		{
			foreach (Coroutine C in Coroutines) if (C.Owner.gameObject == go) C.Done = true;
		}

		static bool IsReady(Coroutine c)
		{
			object W = c.Waiting;
			if (W is WaitForFixedUpdate || W is WaitForEndOfFrame) return false;
			if (c.WaitFrame >= Time.frameCount) return false;
			if (W is WaitForSeconds) return Time.time >= c.WaitUntil;
			if (W is AsyncOperation) return ((AsyncOperation)W).isDone;
			if (W is Coroutine) return ((Coroutine)W).Done;
			if (W is CustomYieldInstruction) return !((CustomYieldInstruction)W).keepWaiting;
			return true;
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine C in Coroutines.ToArray())
			{
				if (C.Done || C.Owner.Destroyed || !C.Owner.gameObject.activeInHierarchy) C.Done = true;
				else if (ready(C)) Advance(C);
			}
			Coroutines.RemoveAll(C => C.Done);
		}

		static void Advance(Coroutine c)
		{
			while (!c.Done && c.Routines.Count > 0)
			{
				IEnumerator Top = c.Routines.Peek();
				bool HasNext;
				try { HasNext = Top.MoveNext(); }
				catch (Exception E)
				{
					Debug.LogException(E);
					c.Done = true;
					return;
				}
				if (!HasNext) { c.Routines.Pop(); continue; }
				object Yielded = Top.Current;
				if (Yielded is IEnumerator && !(Yielded is CustomYieldInstruction)) { c.Routines.Push((IEnumerator)Yielded); continue; }
				c.Waiting = Yielded;
				c.WaitFrame = Time.frameCount;
				if (Yielded is WaitForSeconds) c.WaitUntil = Time.time + ((WaitForSeconds)Yielded).Seconds;
				return;
			}
			c.Done = true;
		}
		#endregion

		#region Instantiate & Destroy
		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject Source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<object, object> Map = new Dictionary<object, object>();
			GameObject Root = null;
			// Inside a running build, the clone's Awake waits for that build's end; Unity's
			// Instantiate runs it before returning.
			BuildScene(() =>
			{
				Root = CloneObject(Source.transform, Map);
				Root.name = Source.name + "(Clone)";
				foreach (KeyValuePair<object, object> Pair in Map.ToList())
					if (Pair.Key is Component && !(Pair.Key is Transform)) CopyFields(Pair.Key, Pair.Value, Map);
				if (parent != null) Reparent(Root.transform, parent);
				if (placed) { Root.transform.position = position; Root.transform.rotation = rotation; }
			});
			return original is GameObject ? (Object)Root : (Object)Map[original];
		}

		static GameObject CloneObject(Transform source, Dictionary<object, object> map)
		{
			GameObject Source = source.gameObject;
			GameObject Copy = new GameObject(Source.name) { layer = Source.layer, tag = Source.tag };
			Copy.ActiveSelf = Source.ActiveSelf;
			map[Source] = Copy;
			map[source] = Copy.transform;
			Copy.transform.localPosition = source.localPosition;
			Copy.transform.localRotation = source.localRotation;
			Copy.transform.localScale = source.localScale;
			foreach (Component C in Source.Components)
			{
				if (C is Transform) continue;
				Component New = (Component)Activator.CreateInstance(C.GetType(), true);
				if (C is Behaviour) ((Behaviour)New).Enabled = ((Behaviour)C).Enabled;
				Attach(Copy, New);
				map[C] = New;
			}
			foreach (Transform Child in source.Children)
			{
				GameObject ChildCopy = CloneObject(Child, map);
				ChildCopy.transform.Parent = Copy.transform;
				Copy.transform.Children.Add(ChildCopy.transform);
			}
			return Copy;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			// The engine's own components keep their state in plain fields, all of which are copied.
			bool BuiltIn = typeof(Component).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type);
			for (Type T = type; T != null && T != typeof(object) && T != typeof(MonoBehaviour) && T != typeof(Behaviour) && T != typeof(Component); T = T.BaseType)
				foreach (FieldInfo F in T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!F.IsInitOnly && !F.IsNotSerialized && (BuiltIn || F.IsPublic || F.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(F.FieldType))
						yield return F;
		}

		static readonly object Skip = new object();

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo F in SerializedFields(from.GetType()))
			{
				object Value = CloneValue(F.GetValue(from), map);
				if (Value != Skip) F.SetValue(to, Value);
			}
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object Mapped;
			if (value is Object) return map.TryGetValue(value, out Mapped) ? Mapped : value;
			Type T = value.GetType();
			if (T.IsValueType || value is string) return value;
			if (T.IsArray)
			{
				Array Source = (Array)value;
				Array Copy = Array.CreateInstance(T.GetElementType(), Source.Length);
				for (int i = 0; i < Source.Length; i++) { object V = CloneValue(Source.GetValue(i), map); Copy.SetValue(V == Skip ? null : V, i); }
				return Copy;
			}
			if (T.IsGenericType && T.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList Copy = (IList)Activator.CreateInstance(T);
				foreach (object Item in (IList)value) { object V = CloneValue(Item, map); Copy.Add(V == Skip ? null : V); }
				return Copy;
			}
			if (T.IsSerializable && !T.IsGenericType && !(value is Delegate))
			{
				object Copy = JsonUtility.CreateInstance(T);
				CopyFields(value, Copy, map);
				return Copy;
			}
			return Skip;
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (obj == null) return;
			PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> Pair in PendingDestroys.ToArray())
			{
				if (Pair.Value > Time.time) continue;
				PendingDestroys.Remove(Pair);
				DestroyNow(Pair.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			// A Transform takes its whole GameObject with it here, whereas Unity refuses to
			// destroy a Transform and logs an error.
			if (obj is Transform) { DestroyNow(((Transform)obj).gameObject); return; }
			if (obj is Component)
			{
				Component C = (Component)obj;
				Retire(C);
				C.Owner.Components.Remove(C);
				MarkDestroyed(C);
				return;
			}
			GameObject Go = obj as GameObject;
			if (Go == null) { obj.Destroyed = true; return; }
			List<Transform> All = Walk(Go.transform).ToList();
			foreach (Transform T in All) { StopCoroutines(T.gameObject); foreach (Component C in T.gameObject.Components.ToList()) Retire(C); }
			if (Go.transform.Parent != null) Go.transform.Parent.Children.Remove(Go.transform);
			foreach (Transform T in All) MarkDestroyed(T.gameObject);
		}

		static void Retire(Component c)
		{
			State S;
			if (!States.TryGetValue(c, out S)) return;
			if (S.Live) { S.Live = false; Call(c, "OnDisable"); }
			if (S.Awoken) Call(c, "OnDestroy");
		}

		static void MarkDestroyed(Object obj)
		{
			obj.Destroyed = true;
			GameObject Go = obj as GameObject;
			if (!ReferenceEquals(Go, null))
			{
				Objects.Remove(Go);
				foreach (Component C in Go.Components) MarkDestroyed(C);
				return;
			}
			Component Comp = (Component)obj;
			AllComponents.Remove(Comp);
			States.Remove(Comp);
			PendingStarts.Remove(Comp);
			foreach (Coroutine Routine in Coroutines) if (Routine.Owner == Comp) Routine.Done = true;
		}
		#endregion
	}
}
