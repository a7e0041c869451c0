// Stand-in for Unity's 2D physics: bodies that move by velocity, gravity, drag and forces; box
// colliders with world bounds; raycasts with layer masks; trigger and collision messages when two
// colliders start to overlap. No contact solving: the game's scripts keep bodies apart themselves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = FreezePositionX | FreezePositionY,
		FreezeAll = FreezePosition | FreezeRotation,
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float drag;
		public bool isKinematic;
		public bool simulated = true;
		public RigidbodyConstraints2D constraints;
		[NonSerialized] Vector2 force;

		public bool freezeRotation
		{
			get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
			set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
		}

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (isKinematic) return;
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}

		/// <summary>
		/// The body has no angular velocity, so FreezeRotation changes nothing here; in Unity it
		/// stops the body from turning.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (!simulated) return;
			if (!isKinematic)
			{
				velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
				velocity *= 1f / (1f + drag * dt);
			}
			force = Vector2.zero;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0;
			transform.position += (Vector3)(velocity * dt);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);

		internal bool Contains(Vector2 p)
		{
			var b = bounds;
			return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public const int DefaultRaycastLayers = ~4;
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset() => touching.Clear();

		static Collider2D[] Colliders() => Host.SceneObjects()
			.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components).OfType<Collider2D>()
			.Where(c => c.enabledValue).ToArray();

		internal static void Step(float dt)
		{
			foreach (var body in Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody2D>().ToArray())
			{
				body.Integrate(dt);
			}

			var colliders = Colliders();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					var ra = a.attachedRigidbody;
					var rb = b.attachedRigidbody;
					if ((!ra && !rb) || (ra && ra == rb) || !Overlap(a.bounds, b.bounds)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					// Only the Enter messages are sent here; Unity also sends the Stay messages
					// while a pair keeps touching and the Exit messages once it parts.
					if (a.isTrigger || b.isTrigger)
					{
						Host.SendMessage(a.gameObject, "OnTriggerEnter2D", b, false);
						Host.SendMessage(b.gameObject, "OnTriggerEnter2D", a, false);
					}
					else
					{
						Host.SendMessage(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b }, false);
						Host.SendMessage(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a }, false);
					}
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

		/// <summary>Nearest box hit along the ray; a collider that holds the origin is skipped.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var dir = direction.normalized;
			RaycastHit2D best = default;
			float bestT = float.MaxValue;
			foreach (var c in Colliders())
			{
				// Unity's default, with Physics2D.queriesStartInColliders on, reports a collider
				// that holds the origin, whereas this stub skips it.
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.Contains(origin)) continue;
				var b = c.bounds;
				float tMin = 0f, tMax = distance;
				if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref tMin, ref tMax) || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref tMin, ref tMax)) continue;
				if (tMin < bestT)
				{
					bestT = tMin;
					best = new RaycastHit2D { collider = c, point = origin + dir * tMin };
				}
			}
			return best;
		}

		static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
		{
			if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) (t1, t2) = (t2, t1);
			tMin = Math.Max(tMin, t1);
			tMax = Math.Min(tMax, t2);
			return tMin <= tMax;
		}
	}
}
