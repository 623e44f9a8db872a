// Stand-in for UnityEngine.Collider2D and its box, circle and capsule shapes (world AABB or circle from the transform).
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		public Bounds bounds
		{
			get
			{
				Shape2D s = GetShape();
				Vector2 half = s.half - new Vector2(Edge, Edge);
				return new Bounds(new Vector3(s.center.x, s.center.y, transform.position.z), new Vector3(half.x * 2f, half.y * 2f, 0f));
			}
		}

		internal virtual float Edge { get { return 0f; } }

		internal abstract Shape2D GetShape();

		// World box of a local rectangle (offset, size), rotation taken as the box around the turned corners.
		internal Shape2D LocalBox(Vector2 size)
		{
			Vector2 h = size / 2f, lo = new Vector2(float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 4; i++)
			{
				Vector2 p = transform.TransformPoint(offset + new Vector2(i < 2 ? -h.x : h.x, i % 2 == 0 ? -h.y : h.y));
				lo = new Vector2(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y));
				hi = new Vector2(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y));
			}
			return Shape2D.Box((lo + hi) / 2f, (hi - lo) / 2f + new Vector2(Edge, Edge));
		}

		public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
		{
			return Physics2D.CastColliders(new List<Collider2D> { this }, attachedRigidbody, direction, contactFilter, results, distance);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public float edgeRadius;

		internal override float Edge { get { return edgeRadius; } }
		internal override Shape2D GetShape() { return LocalBox(size); }
	}

	public class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(0.5f, 1f);

		/// <summary>
		/// The capsule is treated as its full rectangle here, so its rounded ends act as square
		/// corners, unlike Unity, whose capsule has round ends.
		/// </summary>
		internal override Shape2D GetShape() { return LocalBox(size); }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Shape2D GetShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape2D.Circle(transform.TransformPoint(offset), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
		}
	}
}
