// Stand-in for Unity's Animator with the controller data the host gives, as Unity reads it from
// assets: per layer a default state, states with a clip length, looping, an exit state, animation
// events (a method sent with SendMessage at a time) and float curves on a component property or
// a child's active state; transitions on a trigger or a bool; parameters; unscaled update mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class AnimatorState
	{
		public string name;
		public int layer;
		public float length;
		public bool loop;
		/// <summary>The state that follows when a non-looping clip ends (none: it holds its last frame).</summary>
		public string next;
		public readonly List<(float time, string function, object arg)> events = new List<(float, string, object)>();
		public readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

		public AnimatorState Event(float time, string function, object arg = null)
		{
			events.Add((time, function, arg));
			return this;
		}

		/// <summary>Animates a float property of a component at a child path ("" is the animator's object);
		/// with type GameObject the value sets the object active (above 0.5) or not.</summary>
		public AnimatorState Curve(string path, Type type, string property, AnimationCurve curve)
		{
			curves.Add((path, type, property, curve));
			return this;
		}

		public AnimatorState Then(string state)
		{
			next = state;
			return this;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public readonly Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();
		public readonly Dictionary<int, string> defaultStates = new Dictionary<int, string>();
		public readonly List<(string from, string to, string trigger, string boolName, bool boolValue)> transitions = new List<(string, string, string, string, bool)>();

		public RuntimeAnimatorController(string name) { this.name = name; }

		/// <summary>The first state added to a layer is its default state.</summary>
		public AnimatorState State(string stateName, float length = 1f, bool loop = false, int layer = 0)
		{
			var s = new AnimatorState { name = stateName, length = length, loop = loop, layer = layer };
			states[stateName] = s;
			if (!defaultStates.ContainsKey(layer)) defaultStates[layer] = stateName;
			return s;
		}

		/// <summary>from null means any state.</summary>
		public RuntimeAnimatorController OnTrigger(string trigger, string to, string from = null)
		{
			transitions.Add((from, to, trigger, null, false));
			return this;
		}

		public RuntimeAnimatorController OnBool(string parameter, bool value, string to, string from = null)
		{
			transitions.Add((from, to, null, parameter, value));
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		/// <summary>
		/// Only the bare state name matches here; Unity's IsName also accepts the name with its
		/// layer path, such as "Base Layer.Idle".
		/// </summary>
		public bool IsName(string name) => stateName == name;
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;
		public float speed = 1f;

		[NonSerialized] readonly Dictionary<int, (string state, float time)> layers = new Dictionary<int, (string, float)>();
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();

		internal override void EngineEnabled()
		{
			layers.Clear();
			parameters.Clear();
			triggers.Clear();
			if (runtimeAnimatorController == null) return;
			foreach (var pair in runtimeAnimatorController.defaultStates) Enter(pair.Key, pair.Value);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			if (layer < 0)
			{
				layer = runtimeAnimatorController != null && runtimeAnimatorController.states.TryGetValue(stateName, out var s) ? s.layer : 0;
			}
			// The normalizedTime argument is ignored here, so the state always starts at time 0;
			// Unity starts it at the time given.
			Enter(layer, stateName);
		}

		public void SetTrigger(string name) => triggers.Add(name);
		public void ResetTrigger(string name) => triggers.Remove(name);
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!layers.TryGetValue(layerIndex, out var l)) return default;
			var s = StateData(l.state);
			float length = s?.length ?? 0f;
			// A looping state's time wraps in Tick, so normalizedTime stays below 1 here, while
			// Unity's keeps growing by one with each loop.
			return new AnimatorStateInfo { stateName = l.state, length = length, normalizedTime = length > 0 ? l.time / length : 1f };
		}

		AnimatorState StateData(string state) =>
			runtimeAnimatorController != null && state != null && runtimeAnimatorController.states.TryGetValue(state, out var s) ? s : null;

		void Enter(int layer, string state)
		{
			layers[layer] = (state, 0f);
			var s = StateData(state);
			if (s == null) return;
			Fire(s, -1f, 0f);
			Apply(s, 0f);
		}

		/// <summary>One frame: transitions, then time, events and curves, then exit states.</summary>
		internal void Tick()
		{
			if (runtimeAnimatorController == null) return;
			// AnimatePhysics is treated as Normal here, with one scaled step a frame; Unity
			// updates such an animator in the physics step.
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			foreach (var layer in layers.Keys.ToArray())
			{
				var (state, _) = layers[layer];
				foreach (var t in runtimeAnimatorController.transitions)
				{
					var target = StateData(t.to);
					if ((target?.layer ?? 0) != layer || (t.from != null && t.from != state) || (t.from == null && t.to == state)) continue;
					bool go = t.trigger != null ? triggers.Remove(t.trigger) : GetBool(t.boolName) == t.boolValue;
					if (!go) continue;
					// The switch is instant, with no blend duration and no exit time, unlike a
					// Unity transition.
					Enter(layer, t.to);
					break;
				}
				if (!this || !isActiveAndEnabled) return;

				var (current, time) = layers[layer];
				var s = StateData(current);
				if (s == null) continue;
				float next = time + dt;
				if (s.loop && s.length > 0 && next >= s.length)
				{
					Fire(s, time, s.length);
					next -= s.length;
					Fire(s, -1f, next);
				}
				else
				{
					Fire(s, time, Math.Min(next, s.length + dt));
				}
				if (!this || !layers.TryGetValue(layer, out var after) || after.state != current) continue;
				layers[layer] = (current, next);
				Apply(s, Math.Min(next, s.length));
				if (!s.loop && next >= s.length && s.next != null) Enter(layer, s.next);
			}
		}

		void Fire(AnimatorState s, float from, float to)
		{
			foreach (var e in s.events.ToArray())
			{
				if (e.time > from && e.time <= to) gameObject.SendMessage(e.function, e.arg);
			}
		}

		void Apply(AnimatorState s, float time)
		{
			foreach (var (path, type, property, curve) in s.curves)
			{
				var target = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
				if (target == null) continue;
				float value = curve.Evaluate(time);
				if (type == typeof(GameObject))
				{
					target.gameObject.SetActive(value > 0.5f);
					continue;
				}
				var component = target.GetComponent(type);
				if (component == null) continue;
				var p = type.GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null) p.SetValue(component, value);
				else type.GetField(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(component, value);
			}
		}
	}
}
