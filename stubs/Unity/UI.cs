// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and pointer interfaces
// (UnityEngine.EventSystems): graphics that keep their text, sprite, colour and fill; buttons and
// toggles that answer a tap; UnityEvents with runtime listeners and persistent (Inspector) calls,
// the latter remapped when their object is instantiated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		/// <summary>Inspector calls: a method by name on an object, with a fixed argument or the event's own.</summary>
		[SerializeField] internal List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

		/// <summary>Host call: wires the event as the Inspector would (the target is remapped by Instantiate).</summary>
		public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));

		internal UnityEventBase CloneWith(Dictionary<object, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistent = persistent.Select(p => ((Object)Host.Remap(p.target, map), p.method, p.args)).ToList();
			return copy;
		}

		protected void InvokePersistent(object dynamicArg, bool hasDynamic)
		{
			foreach (var (target, method, args) in persistent.ToArray())
			{
				if (!target) continue;
				object[] values = args.Length > 0 ? args : hasDynamic ? new[] { dynamicArg } : new object[0];
				var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == values.Length);
				if (m == null)
				{
					Debug.LogError($"Persistent call {method} not found on {target.name}");
					continue;
				}
				try { m.Invoke(target, values); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);

		public void Invoke()
		{
			InvokePersistent(null, false);
			foreach (var l in listeners.ToArray())
			{
				try { l(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);

		public void Invoke(T0 arg)
		{
			InvokePersistent(arg, true);
			foreach (var l in listeners.ToArray())
			{
				try { l(arg); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class EventSystem : Behaviour
	{
		public static EventSystem current { get; set; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system is dropped here; Unity's BaseEventData keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerPress { get; set; }
		public Vector2 position { get; set; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;

		public bool IsInteractable() => interactable && isActiveAndEnabled;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			// Unity's Button first returns unless eventData.button is the left button; this stub's
			// PointerEventData has no button, so any click presses it.
			if (IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		public ToggleGroup group
		{
			get => m_Group;
			set
			{
				m_Group?.toggles.Remove(this);
				m_Group = value;
				if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
				if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this);
			}
		}

		/// <summary>Turning a grouped toggle on turns the group's others off.</summary>
		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.toggles.Contains(this) && !m_Group.switching) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsInteractable()) return;
			if (m_Group != null && !m_Group.allowSwitchOff && m_IsOn) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : Behaviour
	{
		public bool allowSwitchOff;
		[NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
		[NonSerialized] internal bool switching;

		internal void NotifyToggleOn(Toggle on)
		{
			switching = true;
			try
			{
				foreach (var t in toggles.ToArray())
				{
					if (t != on) t.isOn = false;
				}
			}
			finally { switching = false; }
		}
	}
}
