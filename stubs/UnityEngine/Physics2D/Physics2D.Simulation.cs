// Stand-in for Unity's 2D simulation step: body integration, push-out from static colliders, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		// Collision contacts count up to this gap, so a body resting on a floor keeps its contact.
		const float Skin = 0.01f;

		static readonly HashSet<Pair> ignored = new HashSet<Pair>();
		static Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

		internal struct Pair : IEquatable<Pair>
		{
			readonly Object a, b;

			public Pair(Object a, Object b) { this.a = a; this.b = b; }

			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		sealed class Contact
		{
			public Collider2D a, b;
			public Rigidbody2D ra, rb;
			public bool trigger;
		}

		internal static void ResetState()
		{
			gravity = defaultGravity;
			ignored.Clear();
			contacts.Clear();
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
				if (body.simulated) body.Integrate(dt);

			List<Collider2D> cols = new List<Collider2D>();
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!IsLive(c)) continue;
				cols.Add(c);
				bodies.Add(c.attachedRigidbody);
			}
			HashSet<Pair> unjoined = new HashSet<Pair>();
			foreach (Joint2D j in Object.FindObjectsOfType<Joint2D>())
			{
				Rigidbody2D own = j.GetComponent<Rigidbody2D>();
				if (j.enabled && !j.enableCollision && j.connectedBody != null && own != null) unjoined.Add(new Pair(own, j.connectedBody));
			}
			Func<int, int, bool> apart = (i, k) => ignored.Contains(new Pair(cols[i], cols[k]))
				|| bodies[i] != null && bodies[k] != null && unjoined.Contains(new Pair(bodies[i], bodies[k]));

			for (int i = 0; i < cols.Count; i++)
			{
				Rigidbody2D body = bodies[i];
				if (cols[i].isTrigger || body == null || !body.IsDynamic) continue;
				for (int k = 0; k < cols.Count; k++)
				{
					Vector2 push;
					// Only dynamic bodies against non-dynamic colliders are pushed apart in this
					// stub, so two dynamic bodies pass through each other, unlike Unity, which
					// resolves those contacts too.
					if (cols[k].isTrigger || bodies[k] != null && bodies[k].IsDynamic || apart(i, k)) continue;
					if (!Shape2D.Penetration(cols[i].GetShape(), cols[k].GetShape(), out push)) continue;
					if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) push.x = 0f;
					if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) push.y = 0f;
					body.position += push;
					Vector2 n = push.normalized;
					float into = Vector2.Dot(body.velocity, n);
					// Only the velocity into the surface is removed; there is no friction or
					// bounce here, unlike Unity, which applies both.
					if (into < 0f) body.velocity -= n * into;
				}
			}

			Shape2D[] shapes = new Shape2D[cols.Count];
			for (int i = 0; i < cols.Count; i++) shapes[i] = cols[i].GetShape();
			Dictionary<Pair, Contact> now = new Dictionary<Pair, Contact>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int k = i + 1; k < cols.Count; k++)
				{
					Rigidbody2D ra = bodies[i], rb = bodies[k];
					if (ra != null && ra == rb) continue;
					bool trigger = cols[i].isTrigger || cols[k].isTrigger;
					bool moving = trigger ? Moves(ra) || Moves(rb) : ra != null && ra.IsDynamic || rb != null && rb.IsDynamic;
					if (!moving || apart(i, k) || !Shape2D.Overlaps(shapes[i], shapes[k], trigger ? 0f : Skin)) continue;
					now[new Pair(cols[i], cols[k])] = new Contact { a = cols[i], b = cols[k], ra = ra, rb = rb, trigger = trigger };
				}
			}

			Dictionary<Pair, Contact> old = contacts;
			contacts = now;
			Contact c2;
			foreach (KeyValuePair<Pair, Contact> e in old)
				if (!now.TryGetValue(e.Key, out c2) || c2.trigger != e.Value.trigger) Send(e.Value, "Exit");
			foreach (KeyValuePair<Pair, Contact> e in now)
			{
				if (!old.TryGetValue(e.Key, out c2) || c2.trigger != e.Value.trigger) Send(e.Value, "Enter");
				else if (e.Value.trigger) Send(e.Value, "Stay");
			}
		}

		static bool Moves(Rigidbody2D body) { return body != null && body.bodyType != RigidbodyType2D.Static; }

		static void Send(Contact c, string phase)
		{
			Deliver(c.a, c.ra, c.b, c.rb, c.trigger, phase);
			Deliver(c.b, c.rb, c.a, c.ra, c.trigger, phase);
		}

		// The message goes to the collider's object and, when its body sits on another object, to that object too.
		static void Deliver(Collider2D self, Rigidbody2D body, Collider2D other, Rigidbody2D otherBody, bool trigger, string phase)
		{
			if (self == null) return;
			object arg = other;
			if (!trigger)
				arg = new Collision2D { collider = other, rigidbody = otherBody, relativeVelocity = Impact(otherBody) - Impact(body) };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != go) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Vector2 Impact(Rigidbody2D body) { return body != null ? body.impactVelocity : Vector2.zero; }
	}
}
