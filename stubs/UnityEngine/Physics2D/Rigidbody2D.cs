// Stand-in for UnityEngine.Rigidbody2D (plain 2D body: velocity integrated by the Physics2D stand-in's fixed step).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

	public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1f;
		public float drag;
		public float mass = 1f;
		public RigidbodyType2D bodyType;
		public bool simulated = true;
		public RigidbodyConstraints2D constraints;
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;

		[NonSerialized] Vector2 linear;
		[NonSerialized] float angular;
		[NonSerialized] bool sleeping;
		[NonSerialized] bool moveTo, turnTo;
		[NonSerialized] Vector2 moveTarget;
		[NonSerialized] float turnTarget;
		// Velocity before this step's push-out, for Collision2D.relativeVelocity.
		[NonSerialized] internal Vector2 impactVelocity;

		public Vector2 velocity { get { return linear; } set { linear = value; sleeping = false; } }
		public float angularVelocity { get { return angular; } set { angular = value; sleeping = false; } }

		public bool isKinematic
		{
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
		}

		public void MovePosition(Vector2 target) { moveTarget = target; moveTo = true; sleeping = false; }
		public void MoveRotation(float angle) { turnTarget = angle; turnTo = true; sleeping = false; }
		public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
		public void Sleep() { sleeping = true; }
		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }

		public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
		{
			List<Collider2D> own = new List<Collider2D>();
			foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
				if (c.attachedRigidbody == this) own.Add(c);
			return Physics2D.CastColliders(own, this, direction, contactFilter, results, distance);
		}

		internal bool IsDynamic { get { return bodyType == RigidbodyType2D.Dynamic; } }

		// One fixed step: gravity and drag on dynamic bodies, constraints, then the move (or a pending MovePosition).
		internal void Integrate(float dt)
		{
			impactVelocity = linear;
			if (bodyType == RigidbodyType2D.Static || sleeping) return;
			if (IsDynamic)
			{
				linear += Physics2D.gravity * gravityScale * dt;
				linear *= 1f / (1f + drag * dt);
			}
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) linear.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) linear.y = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angular = 0f;
			impactVelocity = linear;
			position = moveTo ? moveTarget : position + linear * dt;
			if (turnTo || angular != 0f) rotation = turnTo ? turnTarget : rotation + angular * dt;
			moveTo = turnTo = false;
		}
	}
}
