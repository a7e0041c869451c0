// Stand-in for Unity's Transform and RectTransform: parent/child hierarchy, lookup by name or
// path, and positions as translations only (rotation is kept but not applied, scale is 1).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentValue;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentValue;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t.parentValue != null) t = t.parentValue;
				return t;
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 position
		{
			get => parentValue == null ? localPosition : parentValue.position + localPosition;
			set => localPosition = parentValue == null ? value : value - parentValue.position;
		}

		public Quaternion rotation { get => localRotation; set => localRotation = value; }
		public Vector3 lossyScale => Vector3.one;

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) return;
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 world = position;
			parentValue?.children.Remove(this);
			parentValue = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
			Host.ParentChanged(gameObject, wasActive);
		}

		public Transform Find(string n)
		{
			Transform current = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in current.children)
				{
					if (c.gameObject.name == part && !c.destroyed) { next = c; break; }
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		internal IEnumerable<T> FindInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) yield break;
			foreach (var c in gameObject.components)
			{
				if (c is T t) yield return t;
			}
			foreach (var child in children.ToArray())
			{
				foreach (var t in child.FindInChildren<T>(includeInactive)) yield return t;
			}
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (var child in children.ToArray())
			{
				foreach (var t in child.SelfAndDescendants()) yield return t;
			}
		}
	}

	/// <summary>UI transform: the anchored position is the local position's x and y.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);

		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		/// <summary>
		/// The rect is centred and sized by sizeDelta alone; Unity's rect also depends on the
		/// pivot, the anchors and the parent's size, and matches this only for a centred pivot with
		/// anchors at one point.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
			cam ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The camera is ignored: the result is the screen point minus the rect's world x and
			// y, whereas Unity projects the point through the camera onto the rect's plane.
			Vector3 p = rect ? rect.position : Vector3.zero;
			localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
			return rect;
		}
	}
}
