// Stand-in for UnityEngine.Rigidbody2D (plain 2D body: velocity integrated by the Physics2D stand-in's fixed step; a kinematic body at rest sleeps).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	[Flags]
	public enum RigidbodyConstraints2D { FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

	public enum RigidbodySleepMode2D { StartAwake = 1, StartAsleep = 2 }

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1f;
		public float drag;
		public RigidbodyType2D bodyType;
		public bool simulated = true;
		public RigidbodyConstraints2D constraints;
		/// <summary>
		/// StartAsleep is kept but never read, so every body starts awake in this stub, unlike
		/// Unity.
		/// </summary>
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;

		[NonSerialized] Vector2 linear;
		[NonSerialized] bool sleeping;
		// Time a kinematic body has stood still; at TimeToSleep it falls asleep, as the engine's bodies do.
		[NonSerialized] float restTime;
		const float TimeToSleep = 0.5f;
		[NonSerialized] bool moveTo, turnTo;
		[NonSerialized] Vector2 moveTarget;
		[NonSerialized] float turnTarget;
		// Velocity before this step's push-out, for Collision2D.relativeVelocity.
		[NonSerialized] internal Vector2 impactVelocity;

		public Vector2 velocity { get { return linear; } set { linear = value; Wake(); } }

		public bool isKinematic
		{
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; Wake(); }
		}

		internal Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void MovePosition(Vector2 target) { moveTarget = target; moveTo = true; Wake(); }
		public void MoveRotation(float angle) { turnTarget = angle; turnTo = true; Wake(); }
		/// <summary>
		/// There is no mass here, so the force acts as if the mass were 1, unlike Unity, which
		/// divides the force by the body's mass.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force * Time.fixedDeltaTime; }
		public void Sleep() { sleeping = true; }
		void Wake() { sleeping = false; restTime = 0f; }
		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }

		public int attachedColliderCount { get { return Attached().Count; } }

		public int GetAttachedColliders(Collider2D[] results)
		{
			List<Collider2D> own = Attached();
			int n = Mathf.Min(own.Count, results.Length);
			own.CopyTo(0, results, 0, n);
			return n;
		}

		public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
		{
			return Physics2D.CastColliders(Attached(), this, direction, contactFilter, results, distance);
		}

		List<Collider2D> Attached()
		{
			List<Collider2D> own = new List<Collider2D>();
			foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
				if (c.attachedRigidbody == this) own.Add(c);
			return own;
		}

		internal bool IsDynamic { get { return bodyType == RigidbodyType2D.Dynamic; } }

		// One fixed step: gravity and drag on dynamic bodies, constraints, then the move (or a pending MovePosition).
		internal void Integrate(float dt)
		{
			impactVelocity = linear;
			if (bodyType == RigidbodyType2D.Static || sleeping) return;
			// Only kinematic bodies at rest fall asleep; a resting dynamic body keeps integrating,
			// unlike Unity, where dynamic bodies sleep too.
			if (bodyType == RigidbodyType2D.Kinematic && linear == Vector2.zero && !moveTo && !turnTo)
			{
				restTime += dt;
				if (restTime >= TimeToSleep) { sleeping = true; return; }
			}
			else restTime = 0f;
			if (IsDynamic)
			{
				linear += Physics2D.gravity * gravityScale * dt;
				linear *= 1f / (1f + drag * dt);
			}
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) linear.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) linear.y = 0f;
			impactVelocity = linear;
			position = moveTo ? moveTarget : position + linear * dt;
			if (turnTo) transform.rotation = Quaternion.Euler(0f, 0f, turnTarget);
			moveTo = turnTo = false;
		}
	}
}
