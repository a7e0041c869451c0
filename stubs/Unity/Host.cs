// Stand-in for the Unity player loop, the scene loader and the prefab instantiation of the
// engine. The host program (example/) drives it: it registers scene builders, makes prefabs,
// runs frames and delivers taps. Not the engine: a plain frame loop that sends the engine's
// messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> pending = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(float due, Action action)> scheduled = new List<(float, Action)>();
		static readonly List<Object> destroyAtEnd = new List<Object>();
		static readonly List<(Object obj, float time)> destroyTimed = new List<(Object, float)>();
		static readonly List<(string name, LoadSceneMode mode)> sceneQueue = new List<(string, LoadSceneMode)>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly object EndOfFrame = new object();
		static int building, cloning, serial;
		static float fixedAccumulator;

		/// <summary>Raised once a frame in the Update phase.</summary>
		public static event Action FrameUpdate;

		/// <summary>Bumped by Reset, so singletons of an earlier run are made anew.</summary>
		public static int Generation { get; private set; }

		/// <summary>Folder for PlayerPrefs and the native stand-in's files; null keeps them in memory.</summary>
		public static string DataPath { get; set; }

		public static int FrameCount { get; private set; }
		public static string ActiveScene { get; private set; } = string.Empty;

		#region Host calls

		public static void RegisterScene(string name, Action builder) => builders[name] = builder;

		/// <summary>Loads the first scene at once, as the player does at launch.</summary>
		public static void Start(string scene)
		{
			LoadNow(scene, LoadSceneMode.Single);
		}

		/// <summary>Makes a prefab: an active object kept outside the scene, for Instantiate.</summary>
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			building++;
			try
			{
				var go = new GameObject(name, components) { isPrefab = true };
				pending.Remove(go);
				return go;
			}
			finally { building--; }
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Schedule(float unscaledDelay, Action action) => scheduled.Add((Time.unscaledTime + unscaledDelay, action));

		/// <summary>A finger on the object: pointer down and click, each to the first handler up the hierarchy.</summary>
		public static bool Tap(GameObject target)
		{
			if (!target || !target.activeInHierarchy) return false;
			// There is no raycast and no pointer up, so the target gets the tap even when another
			// element covers it, and IPointerUpHandler is never called, unlike a touch through
			// Unity's EventSystem.
			var data = new PointerEventData(EventSystem.current) { pointerPress = target };
			bool down = Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			bool click = Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			return down || click;
		}

		public static void SetApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static Dictionary<FieldInfo, object> statics;

		/// <summary>
		/// What a new player process (Unity's domain reload) gives the scripts: their static fields as
		/// they were before the first run. The script assemblies are the loaded ones with MonoBehaviours.
		/// </summary>
		static void ReloadScriptStatics()
		{
			if (statics == null)
			{
				statics = new Dictionary<FieldInfo, object>();
				var scripts = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a != StubAssembly && !a.IsDynamic && a.GetTypes().Any(t => t.IsSubclassOf(typeof(MonoBehaviour))));
				foreach (var type in scripts.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
				{
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Only writable statics are kept, and each keeps a reference, not a copy.
						// A static readonly field, an object changed in place (such as a static
						// list's items) and the statics of closed generic types, which GetTypes
						// does not list, all carry over from run to run here. Unity's domain
						// reload makes all of them anew.
						if (!f.IsLiteral && !f.IsInitOnly) statics[f] = f.GetValue(null);
					}
				}
			}
			foreach (var pair in statics) pair.Key.SetValue(null, pair.Value);
		}

		/// <summary>Ends every object and state, for a fresh run in the same process.</summary>
		public static void Reset()
		{
			foreach (var go in objects.Where(o => o.transform.parentValue == null).ToArray()) DestroyNow(go);
			objects.Clear();
			pending.Clear();
			coroutines.Clear();
			scheduled.Clear();
			destroyAtEnd.Clear();
			destroyTimed.Clear();
			sceneQueue.Clear();
			builders.Clear();
			FrameUpdate = null;
			ReloadScriptStatics();
			Time.Reset();
			Physics2D.Reset();
			PlayerPrefs.Reload();
			Native.NativePlugin.Reset();
			FrameCount = 0;
			fixedAccumulator = 0;
			ActiveScene = string.Empty;
			Generation++;
		}

		#endregion

		#region Frame loop

		public static void Step()
		{
			FrameCount++;
			Time.Advance(FrameTime);

			foreach (var mb in Behaviours())
			{
				if (mb.started || !Alive(mb) || Doomed(mb)) continue;
				mb.started = true;
				Send(mb, "Start", null);
			}

			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= FrameTime - 1e-5f)
			{
				fixedAccumulator -= FrameTime;
				foreach (var mb in Behaviours()) if (mb.started && Alive(mb)) Send(mb, "FixedUpdate", null);
				Physics2D.Step(FrameTime);
			}

			foreach (var mb in Behaviours()) if (mb.started && Alive(mb)) Send(mb, "Update", null);
			Guard(() => FrameUpdate?.Invoke());
			foreach (var s in scheduled.Where(s => s.due <= Time.unscaledTime).ToArray())
			{
				scheduled.Remove(s);
				Guard(s.action);
			}

			ResumeCoroutines(false);

			foreach (var animator in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Animator>().ToArray())
			{
				if (animator && animator.isActiveAndEnabled) animator.Tick();
			}

			foreach (var mb in Behaviours()) if (mb.started && Alive(mb)) Send(mb, "LateUpdate", null);

			ResumeCoroutines(true);

			foreach (var d in destroyTimed.Where(d => d.time <= Time.time).ToArray())
			{
				destroyTimed.Remove(d);
				DestroyNow(d.obj);
			}
			var ending = destroyAtEnd.ToArray();
			destroyAtEnd.Clear();
			foreach (var o in ending) DestroyNow(o);

			var loads = sceneQueue.ToArray();
			sceneQueue.Clear();
			foreach (var (name, mode) in loads) LoadNow(name, mode);
		}

		static bool Alive(MonoBehaviour mb) => mb && mb.enabledValue && mb.go.activeInHierarchy;

		/// <summary>Destroyed before its first frame (as in Awake): Unity never starts it.</summary>
		static bool Doomed(MonoBehaviour mb)
		{
			if (mb.destroyPending) return true;
			for (var t = mb.transform; t != null; t = t.parent) if (t.gameObject.destroyPending) return true;
			return false;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.transform.root.gameObject.isPrefab) continue;
				foreach (var c in go.components)
				{
					if (c is MonoBehaviour mb && mb.awoken && mb.enabledValue) list.Add(mb);
				}
			}
			return list;
		}

		internal static IEnumerable<GameObject> SceneObjects() =>
			objects.ToArray().Where(go => !go.destroyed && !go.transform.root.gameObject.isPrefab);

		static void Broadcast(string message, object arg)
		{
			foreach (var mb in Behaviours()) if (Alive(mb)) Send(mb, message, arg);
		}

		#endregion

		#region Messages

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				// Any method of that name with no parameter or one answers a message, the
				// one-parameter form first, and it gets arg or null; Unity calls a message only
				// with the signature it defines for it.
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) break;
			}
			methods[(type, name)] = m;
			return m;
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			var m = Method(mb.GetType(), name);
			if (m == null) return false;
			object result = null;
			Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null));
			if (result is IEnumerator routine) StartCoroutine(mb, routine);
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool requireReceiver)
		{
			if (!go || !go.activeInHierarchy) return;
			bool received = false;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) received |= Send(mb, name, arg);
			if (!received && requireReceiver) Debug.LogError($"SendMessage {name} has no receiver on {go.name}!");
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogException(e);
			}
		}

		static bool Execute<T>(GameObject target, Action<T> call) where T : class
		{
			for (var t = target.transform; t != null; t = t.parent)
			{
				var handlers = t.gameObject.components.OfType<T>()
					.Where(h => !(h is Behaviour b) || b.enabledValue).ToArray();
				if (handlers.Length == 0) continue;
				foreach (var h in handlers) Guard(() => call(h));
				return true;
			}
			return false;
		}

		#endregion

		#region Activation

		internal static void Register(GameObject go)
		{
			go.serial = ++serial;
			objects.Add(go);
		}

		static bool Live(GameObject go) => building == 0 && cloning == 0 && !go.transform.root.gameObject.isPrefab;

		internal static void Activated(GameObject go)
		{
			if (building > 0) { if (cloning == 0) pending.Add(go); return; }
			if (Live(go) && go.activeInHierarchy) ActivateObject(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if (building > 0) { if (!pending.Contains(c.go)) pending.Add(c.go); return; }
			if (!Live(c.go) || !c.go.activeInHierarchy) return;
			Wake(c);
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (!Live(go)) return;
			if (go.activeInHierarchy) ActivateTree(go);
			else DeactivateTree(go, true);
		}

		internal static void ParentChanged(GameObject go, bool wasActive)
		{
			if (!Live(go)) return;
			bool now = go.activeInHierarchy;
			if (now && !wasActive) ActivateTree(go);
			else if (!now && wasActive) DeactivateTree(go, true);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || !Live(b.go) || !b.go.activeInHierarchy) return;
			if (b is MonoBehaviour mb && !mb.awoken) return;
			if (b.enabledValue && !b.enabledNotified) Enable(b);
			else if (!b.enabledValue && b.enabledNotified) Disable(b);
		}

		static void ActivateTree(GameObject go)
		{
			foreach (var t in go.transform.SelfAndDescendants().ToArray())
			{
				if (t.gameObject.activeInHierarchy) ActivateObject(t.gameObject);
			}
		}

		static void ActivateObject(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				Wake(c);
			}
		}

		static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && !mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake", null);
			}
			if (c is Behaviour b && b.enabledValue && !b.enabledNotified && b.go.activeInHierarchy) Enable(b);
		}

		static void Enable(Behaviour b)
		{
			b.enabledNotified = true;
			if (b is MonoBehaviour mb) Send(mb, "OnEnable", null);
			else Guard(b.EngineEnabled);
		}

		static void Disable(Behaviour b)
		{
			b.enabledNotified = false;
			if (b is MonoBehaviour mb) Send(mb, "OnDisable", null);
			else Guard(b.EngineDisabled);
		}

		static void DeactivateTree(GameObject go, bool onlyInactive)
		{
			foreach (var t in go.transform.SelfAndDescendants().ToArray())
			{
				if (onlyInactive && t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.components.ToArray())
				{
					if (c is Behaviour b && b.enabledNotified) Disable(b);
				}
				foreach (var co in coroutines.Where(co => co.owner && co.owner.go == t.gameObject)) co.done = true;
			}
		}

		#endregion

		#region Destroy

		internal static void DestroyAtEndOfFrame(Object obj)
		{
			if (obj.destroyPending) return;
			obj.destroyPending = true;
			destroyAtEnd.Add(obj);
		}

		internal static void DestroyLater(Object obj, float time) => destroyTimed.Add((obj, time));

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				var tree = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToArray();
				bool live = !go.transform.root.gameObject.isPrefab;
				if (live) DeactivateTree(go, false);
				go.transform.parentValue?.children.Remove(go.transform);
				go.transform.parentValue = null;
				foreach (var g in tree)
				{
					foreach (var c in g.components.ToArray())
					{
						if (live && c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy", null);
						c.destroyed = true;
					}
					g.destroyed = true;
					objects.Remove(g);
				}
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.enabledNotified) Disable(b);
				if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy", null);
				foreach (var co in coroutines.Where(co => co.owner == (object)c)) co.done = true;
				c.destroyed = true;
				c.go?.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner || !owner.go.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{owner?.go?.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
		{
			foreach (var co in coroutines.Where(co => co.owner == (object)owner))
			{
				if ((routine == null && enumerator == null) || co == routine || (enumerator != null && co.root == enumerator)) co.done = true;
			}
		}

		static void Advance(Coroutine co)
		{
			co.waitingFor = null;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved = false;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				// A yielded value that is none of these three waits one frame, whatever it is; in
				// Unity a yielded Coroutine waits for that coroutine to end, and
				// WaitForFixedUpdate waits for the next physics step.
				switch (top.Current)
				{
					case IEnumerator nested:
						co.stack.Push(nested);
						continue;
					case WaitForSeconds wait:
						co.waitingFor = Time.time + wait.seconds;
						break;
					case WaitForEndOfFrame _:
						co.waitingFor = EndOfFrame;
						break;
				}
				co.resumeFrame = FrameCount;
				return;
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || !co.owner || !co.owner.go.activeInHierarchy)
				{
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				bool ready;
				if (endOfFrame) ready = co.waitingFor == EndOfFrame;
				else if (co.waitingFor == EndOfFrame || co.resumeFrame == FrameCount) ready = false;
				else if (co.waitingFor is float due) ready = Time.time >= due - 1e-5f;
				else ready = true;
				if (!ready) continue;
				Advance(co);
				if (co.done) coroutines.Remove(co);
			}
		}

		#endregion

		#region Scenes

		internal static void QueueScene(string name, LoadSceneMode mode) => sceneQueue.Add((name, mode));

		static void LoadNow(string name, LoadSceneMode mode)
		{
			if (!builders.TryGetValue(name, out var builder))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (var root in SceneObjects().Where(g => g.transform.parentValue == null && !g.dontDestroyOnLoad).ToArray()) DestroyNow(root);
				ActiveScene = name;
			}
			building++;
			try { Guard(builder); }
			finally { building--; }
			var created = pending.ToArray();
			pending.Clear();
			foreach (var go in created)
			{
				if (Live(go) && go.activeInHierarchy) ActivateObject(go);
			}
		}

		#endregion

		#region Instantiate

		internal static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3? position) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			cloning++;
			building++;
			try
			{
				clone = CloneTree(source, map);
				foreach (var pair in map.ToArray())
				{
					if (pair.Key is Component src) CopyFields(src, pair.Value, map);
				}
				clone.nameValue = source.nameValue + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, worldSpace);
				if (position.HasValue) clone.transform.position = position.Value;
			}
			finally
			{
				cloning--;
				building--;
			}

			var tree = clone.transform.SelfAndDescendants().Select(t => t.gameObject).ToArray();
			if (building > 0) pending.AddRange(tree);
			else if (Live(clone))
			{
				foreach (var go in tree) if (go.activeInHierarchy) ActivateObject(go);
			}
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var t = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
			var go = new GameObject(src.nameValue, t)
			{
				activeSelfValue = src.activeSelfValue,
				tag = src.tag,
				layer = src.layer,
			};
			map[src] = go;
			map[src.transform] = t;
			foreach (var c in src.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
			{
				var cc = CloneTree(child.gameObject, map);
				cc.transform.parentValue = t;
				t.children.Add(cc.transform);
			}
			return go;
		}

		static readonly Assembly StubAssembly = typeof(Host).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var cached)) return cached;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly == StubAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField))) list.Add(f);
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		internal static object Remap(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _:
					return value;
				case Events.UnityEventBase ev:
					return ev.CloneWith(map);
				case Array array:
					var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
					return copy;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) newList.Add(Remap(item, map));
					return newList;
			}
			var type = value.GetType();
			if (!type.IsValueType && type.IsSerializable && type.Assembly != StubAssembly)
			{
				// Through the map, an object that two fields share gets one shared copy, and a
				// null stays null. Unity's default serializer copies plain classes inline, so two
				// fields holding one object get two copies and a null field gets a new instance.
				if (map.TryGetValue(value, out var done)) return done;
				var copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}

		#endregion
	}
}
