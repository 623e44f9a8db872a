// Stand-in for UnityEngine.Physics2D (gravity, IgnoreCollision and the queries the game calls, against the live colliders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		const int DefaultRaycastLayers = -5;
		static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);

		public static Vector2 gravity = defaultGravity;

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (ignore) ignored.Add(new Pair(collider1, collider2));
			else ignored.Remove(new Pair(collider1, collider2));
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(RaycastAll(origin, direction, distance, layerMask));
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Sweep(Shape2D.Circle(origin, 0f), true, direction, distance, c => InMask(c, layerMask)).ToArray();
		}

		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(start, end - start, (end - start).magnitude, layerMask);
		}

		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Sweep(TurnedBox(origin, size, angle), false, direction, distance, c => InMask(c, layerMask)).ToArray();
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(CircleCastAll(origin, radius, direction, distance, layerMask));
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Sweep(Shape2D.Circle(origin, radius), false, direction, distance, c => InMask(c, layerMask)).ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return First(OverlapPointAll(point, layerMask));
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(c => InMask(c, layerMask) && c.GetShape().Contains(point));
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(c => InMask(c, layerMask) && Shape2D.Overlaps(Shape2D.Circle(point, radius), c.GetShape(), 0f));
		}

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			return First(OverlapBoxAll(point, size, angle, layerMask));
		}

		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			Shape2D box = TurnedBox(point, size, angle);
			return Overlap(c => InMask(c, layerMask) && Shape2D.Overlaps(box, c.GetShape(), 0f));
		}

		// Cast of a collider set (one collider, or a body's) that skips the set's own body; used by Collider2D/Rigidbody2D.Cast.
		internal static int CastColliders(List<Collider2D> own, Rigidbody2D body, Vector2 direction, ContactFilter2D filter, RaycastHit2D[] results, float distance)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in own)
				if (IsLive(c))
					hits.AddRange(Sweep(c.GetShape(), false, direction, distance, o => !own.Contains(o) && (body == null || o.attachedRigidbody != body) && filter.Passes(o)));
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			int n = 0;
			HashSet<Collider2D> seen = new HashSet<Collider2D>();
			foreach (RaycastHit2D h in hits)
				if (n < results.Length && seen.Add(h.collider)) results[n++] = h;
			return n;
		}

		internal static bool IsLive(Collider2D c)
		{
			if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) return false;
			Rigidbody2D body = c.attachedRigidbody;
			return body == null || body.simulated;
		}

		static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

		static T First<T>(T[] found) { return found.Length > 0 ? found[0] : default(T); }

		static Shape2D TurnedBox(Vector2 center, Vector2 size, float angle)
		{
			// The turned box becomes the axis-aligned box around it, so angled overlaps and box
			// casts cover more area than Unity's rotated box.
			float c = Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad)), s = Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad));
			return Shape2D.Box(center, new Vector2(c * size.x + s * size.y, s * size.x + c * size.y) / 2f);
		}

		static Collider2D[] Overlap(Predicate<Collider2D> accept)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (IsLive(c) && accept(c)) found.Add(c);
			return found.ToArray();
		}

		// The mover shape swept from its centre; a negative distance sweeps the other way. Hits sorted by distance.
		static List<RaycastHit2D> Sweep(Shape2D mover, bool ray, Vector2 direction, float distance, Predicate<Collider2D> accept)
		{
			if (distance < 0f)
			{
				direction = -direction;
				distance = -distance;
			}
			Vector2 dir = direction.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!IsLive(c) || !accept(c)) continue;
				Shape2D s = c.GetShape();
				float t;
				Vector2 n;
				// A box grown by a circle, or a circle by a box, stays a box here, so shape casts
				// treat rounded corners as square, unlike Unity's exact shapes.
				if (!s.Grow(mover).Ray(mover.center, dir, distance, out t, out n)) continue;
				Vector2 centroid = mover.center + dir * t;
				hits.Add(new RaycastHit2D { collider = c, distance = t, normal = n, point = ray ? centroid : s.Nearest(centroid) });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
	}
}
