// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): Unity's null rules, hierarchy, components, activation and the
// messages the engine sends by name. Not the engine: written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyPending;

		[NonSerialized] internal string nameValue;

		public string name
		{
			get => this is Component c && c.go != null ? c.go.nameValue : nameValue;
			set { if (this is Component c && c.go != null) c.go.nameValue = value; else nameValue = value; }
		}

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj, float t = 0f)
		{
			if (!obj) return;
			if (t > 0f) Host.DestroyLater(obj, Time.time + t);
			else Host.DestroyAtEndOfFrame(obj);
		}

		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child object marks its root here, whereas Unity's DontDestroyOnLoad only works on
			// root objects and warns instead of preserving the whole hierarchy.
			if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => Host.Clone(original, parent, instantiateInWorldSpace, null);
		/// <summary>
		/// The rotation argument is ignored here, so the clone does not take the given orientation
		/// the way it would in Unity.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Host.Clone(original, null, true, position);
		/// <summary>
		/// The rotation is dropped here as well; only the position and parent reach the clone.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Host.Clone(original, parent, true, position);

		public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
		{
			return Host.SceneObjects()
				.Where(go => includeInactive || go.activeInHierarchy)
				.SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfValue = true;
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal bool dontDestroyOnLoad;
		[NonSerialized] internal bool wasActive;
		[NonSerialized] internal int serial;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(t);
			Host.Register(this);
			foreach (var type in components)
			{
				if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
			}
			Host.Activated(this);
		}

		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			Attach(transform);
			Host.Register(this);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			Host.ActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName, object value = null) => Host.SendMessage(this, methodName, value, true);

		public static GameObject Find(string name)
		{
			// Only the part after the last slash is matched against every scene object's name,
			// whereas Unity treats a name containing slashes as a path through the hierarchy.
			string leaf = name.Contains('/') ? name.Substring(name.LastIndexOf('/') + 1) : name;
			return Host.SceneObjects().FirstOrDefault(go => go.name == leaf && go.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined simply finds nothing here and gives null, unlike Unity, which
		/// throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) =>
			Host.SceneObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get => go; internal set => go = value; }
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => transform.FindInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.FindInChildren<T>(includeInactive).ToArray();

		/// <summary>
		/// Inactive parents and self are searched here, whereas Unity's parameterless
		/// GetComponentInParent skips inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);

		/// <summary>Engine hooks for built-in components (animators, bodies) on enable/disable.</summary>
		internal virtual void EngineEnabled() { }
		internal virtual void EngineDisabled() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool enabledValue = true;
		[NonSerialized] internal bool enabledNotified;

		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Host.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(this, routine, null);
		public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(this, null, routine);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
	}

	public sealed class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal object waitingFor;
		internal int resumeFrame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
}
