// Stand-in geometry for the Physics2D stand-in: world boxes (AABB) and circles, overlap, push-out and ray tests.
namespace UnityEngine
{
	internal struct Shape2D
	{
		const float Eps = 1e-4f;

		public bool circle;
		public Vector2 center;
		public Vector2 half;
		public float radius;

		public static Shape2D Box(Vector2 center, Vector2 half) { return new Shape2D { center = center, half = half }; }
		public static Shape2D Circle(Vector2 center, float radius) { return new Shape2D { circle = true, center = center, radius = radius, half = new Vector2(radius, radius) }; }

		public Vector2 min { get { return center - half; } }
		public Vector2 max { get { return center + half; } }

		Vector2 Clamp(Vector2 p) { return new Vector2(Mathf.Clamp(p.x, center.x - half.x, center.x + half.x), Mathf.Clamp(p.y, center.y - half.y, center.y + half.y)); }

		public bool Contains(Vector2 p)
		{
			if (circle) return (p - center).magnitude <= radius;
			return Mathf.Abs(p.x - center.x) <= half.x && Mathf.Abs(p.y - center.y) <= half.y;
		}

		// True when the shapes are closer than skin (touching with skin 0 does not count).
		public static bool Overlaps(Shape2D a, Shape2D b, float skin)
		{
			if (a.circle && b.circle) return (a.center - b.center).magnitude < a.radius + b.radius + skin;
			if (a.circle || b.circle)
			{
				Shape2D c = a.circle ? a : b, box = a.circle ? b : a;
				return (c.center - box.Clamp(c.center)).magnitude < c.radius + skin;
			}
			return Mathf.Abs(a.center.x - b.center.x) < a.half.x + b.half.x + skin && Mathf.Abs(a.center.y - b.center.y) < a.half.y + b.half.y + skin;
		}

		// The smallest move of a that ends its overlap with b.
		public static bool Penetration(Shape2D a, Shape2D b, out Vector2 push)
		{
			push = Vector2.zero;
			if (a.circle && b.circle)
			{
				Vector2 d = a.center - b.center;
				float dist = d.magnitude, depth = a.radius + b.radius - dist;
				if (depth <= 0f) return false;
				push = (dist > 0f ? d / dist : Vector2.up) * depth;
				return true;
			}
			if (a.circle || b.circle)
			{
				Shape2D c = a.circle ? a : b, box = a.circle ? b : a;
				Vector2 d = c.center - box.Clamp(c.center);
				float dist = d.magnitude;
				if (dist > 0f)
				{
					if (dist >= c.radius) return false;
					push = d / dist * (c.radius - dist);
				}
				else if (!BoxPush(c.center, new Vector2(c.radius, c.radius), box.center, box.half, out push)) return false;
				if (!a.circle) push = -push;
				return true;
			}
			return BoxPush(a.center, a.half, b.center, b.half, out push);
		}

		static bool BoxPush(Vector2 ca, Vector2 ha, Vector2 cb, Vector2 hb, out Vector2 push)
		{
			push = Vector2.zero;
			Vector2 d = ca - cb;
			float ox = ha.x + hb.x - Mathf.Abs(d.x), oy = ha.y + hb.y - Mathf.Abs(d.y);
			if (ox <= 0f || oy <= 0f) return false;
			push = ox < oy ? new Vector2(d.x >= 0f ? ox : -ox, 0f) : new Vector2(0f, d.y >= 0f ? oy : -oy);
			return true;
		}

		// This shape grown by a moving box (half extents) or circle, for swept casts.
		public Shape2D Grow(Shape2D mover)
		{
			if (circle && mover.circle) return Circle(center, radius + mover.radius);
			return Box(center, half + mover.half);
		}

		// Ray (dir unit or zero) against this shape. A start inside gives distance 0 and normal -dir.
		public bool Ray(Vector2 o, Vector2 dir, float maxDist, out float t, out Vector2 normal)
		{
			t = 0f;
			normal = -dir;
			if (dir == Vector2.zero) return Contains(o);
			if (circle)
			{
				Vector2 oc = o - center;
				if (oc.magnitude < radius - Eps) return true;
				float b = Vector2.Dot(oc, dir), disc = b * b - (Vector2.Dot(oc, oc) - radius * radius);
				if (disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				if (t < -Eps || t > maxDist) return false;
				t = Mathf.Max(t, 0f);
				normal = (o + dir * t - center).normalized;
				return true;
			}
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 2; i++)
			{
				float oi = i == 0 ? o.x : o.y, di = i == 0 ? dir.x : dir.y, lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
				if (di == 0f)
				{
					if (oi <= lo + Eps || oi >= hi - Eps) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) { enter = t1; axis = i; }
				exit = Mathf.Min(exit, t2);
			}
			if (exit <= Eps || enter > exit || enter > maxDist) return false;
			if (enter < -Eps) return true;
			t = Mathf.Max(enter, 0f);
			float s2 = axis == 0 ? -Mathf.Sign(dir.x) : -Mathf.Sign(dir.y);
			normal = axis == 0 ? new Vector2(s2, 0f) : new Vector2(0f, s2);
			return true;
		}

		// The point of this shape nearest to p (its contact point for a cast whose centroid is p).
		public Vector2 Nearest(Vector2 p)
		{
			if (!circle) return Clamp(p);
			Vector2 d = p - center;
			return d == Vector2.zero ? center : center + d.normalized * radius;
		}
	}
}
