// Stand-in for the game engine's physics: plain bodies (gravity, drag, velocity), spheres and
// axis-aligned boxes, ray and sphere queries, and contact messages. No collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force, Impulse }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public float mass = 1f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			velocity = velocity + force / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1f);
		}

		public void AddExplosionForce(float force, Vector3 at, float radius) {
			Vector3 away = transform.position - at;
			if (away.magnitude <= radius)
				AddForce(away.normalized * force * (1f - away.magnitude / radius));
		}

		internal void Step(float dt) {
			if (isKinematic)
				return;
			if (useGravity)
				velocity.y -= 9.81f * dt;
			velocity = velocity * Math.Max(0f, 1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			transform.position = transform.position + velocity * dt;
		}
	}

	public class Collider : Component {
		internal bool isOn = true;
		public bool isTrigger;

		public bool enabled { get { return isOn; } set { isOn = value; } }

		internal virtual Vector3 Center { get { return transform.position; } }
		internal virtual float Radius { get { return 0f; } }
		internal virtual bool IsBox { get { return false; } }
		internal virtual Vector3 HalfSize { get { return Vector3.zero; } }

		internal bool Usable { get { return isOn && !IsDead && gameObject.activeInHierarchy; } }

		// The body this collider moves with: its own object's or a parent's.
		internal Component Body {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Component body = (Component)t.GetComponent<Rigidbody>() ?? t.GetComponent<CharacterController>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		// The nearest point of the shape to p.
		internal Vector3 Closest(Vector3 p) {
			Vector3 c = Center;
			if (IsBox) {
				Vector3 h = HalfSize;
				return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
			}
			Vector3 d = p - c;
			return d.magnitude <= Radius ? p : c + d.normalized * Radius;
		}

		internal bool Holds(Vector3 p) { return (Closest(p) - p).sqrMagnitude < 1e-8f; }

		// The distance along a ray (direction of length 1) to this shape grown by r, or -1; a start
		// inside the grown shape finds nothing.
		internal float Cast(Vector3 origin, Vector3 dir, float r) {
			Vector3 c = Center;
			if (IsBox) {
				Vector3 h = HalfSize + new Vector3(r, r, r);
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				float[] o = { origin.x - c.x, origin.y - c.y, origin.z - c.z }, d = { dir.x, dir.y, dir.z }, s = { h.x, h.y, h.z };
				for (int i = 0; i < 3; i++) {
					if (Math.Abs(d[i]) < 1e-9f) {
						if (Math.Abs(o[i]) > s[i])
							return -1;
						continue;
					}
					float t1 = (-s[i] - o[i]) / d[i], t2 = (s[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				return near <= far && near >= 0 ? near : -1;
			}
			float rr = Radius + r;
			Vector3 oc = origin - c;
			float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - rr * rr, disc = b * b - q;
			if (q <= 0 || disc < 0)
				return -1;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0 ? t : -1;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 Center { get { return transform.position + transform.rotation * center; } }
		internal override float Radius { get { return radius; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		/// <summary>
		/// The box follows the object's position only, so it stays axis-aligned when the object
		/// turns, unlike the engine's box collider, which turns with its transform.
		/// </summary>
		internal override Vector3 Center { get { return transform.position + center; } }
		internal override bool IsBox { get { return true; } }
		internal override Vector3 HalfSize { get { return size / 2; } }
	}

	public class CharacterController : Collider {
		public float radius = 0.5f;

		internal override float Radius { get { return radius; } }

		/// <summary>
		/// Moves by the whole motion straight through any collider and returns nothing, whereas the
		/// engine's controller stops at colliders and returns collision flags.
		/// </summary>
		public void Move(Vector3 motion) { transform.position = transform.position + motion; }

		/// <summary>
		/// Drops the vertical part, adds no gravity and always returns true, where the engine
		/// applies gravity and returns whether the controller is grounded.
		/// </summary>
		public bool SimpleMove(Vector3 speed) {
			Move(new Vector3(speed.x, 0, speed.z) * Time.deltaTime);
			return true;
		}
	}

	public struct RaycastHit {
		Collider hitCollider;
		public Vector3 point;
		public float distance;

		// As in the engine, a hit names its collider by id, so once that is destroyed it reads null.
		public Collider collider { get { return hitCollider == null ? null : hitCollider; } set { hitCollider = value; } }
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public static class Physics {
		internal static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		static List<Collider> All() {
			return World.colliders.FindAll(c => c.Usable);
		}

		// Every hit along the ray, nearest first; triggers and a collider that holds the start are
		// skipped.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance) {
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in All()) {
				// Triggers never count here, while the engine's ray and sphere casts hit triggers
				// unless told not to.
				if (c.isTrigger || c.Holds(origin))
					continue;
				float t = c.Cast(origin, dir, radius);
				if (t >= 0 && t <= maxDistance) {
					Vector3 at = origin + dir * t;
					hits.Add(new RaycastHit { collider = c, distance = t, point = radius > 0 ? c.Closest(at) : at });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity) {
			return SphereCast(origin, 0f, direction, out hit, maxDistance);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) {
			return Raycast(origin, direction, out RaycastHit hit, maxDistance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity) {
			return Raycast(ray.origin, ray.direction, out hit, maxDistance);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity) {
			return Cast(ray.origin, ray.direction, 0f, maxDistance).ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity) {
			List<RaycastHit> hits = Cast(origin, direction, radius, maxDistance);
			hit = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity) {
			return SphereCast(ray.origin, radius, ray.direction, out RaycastHit hit, maxDistance);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity) {
			return Cast(origin, direction, radius, maxDistance).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return All().FindAll(c => (c.Closest(position) - position).magnitude <= radius).ToArray();
		}

		public static void IgnoreCollision(Collider a, Collider b) {
			ignored.Add((a, b));
			ignored.Add((b, a));
		}

		static bool Overlap(Collider a, Collider b) {
			if (a.IsBox && b.IsBox) {
				Vector3 d = a.Center - b.Center, h = a.HalfSize + b.HalfSize;
				return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y && Math.Abs(d.z) <= h.z;
			}
			if (a.IsBox)
				return Overlap(b, a);
			return (b.Closest(a.Center) - a.Center).magnitude <= a.Radius;
		}

		// Moves the bodies, then sends the contact messages of pairs that start to overlap.
		internal static void Step() {
			foreach (Rigidbody body in World.bodies.ToArray())
				if (body.gameObject.activeInHierarchy)
					body.Step(Time.fixedDeltaTime);
			List<Collider> all = All();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> starts = new List<(Collider, Collider)>();
			Component[] moving = all.ConvertAll(c => c.Body).ToArray();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					if (moving[i] == null && moving[j] == null || ignored.Contains((a, b)) || a.transform.root == b.transform.root || !Overlap(a, b))
						continue;
					if (!a.isTrigger && !b.isTrigger && (!Detects(a) || !Detects(b)))
						continue;
					now.Add((a, b));
					if (!World.touching.Contains((a, b)))
						starts.Add((a, b));
				}
			}
			World.touching.Clear();
			World.touching.UnionWith(now);
			// Only enter messages go out; the engine also sends stay and exit messages for
			// collisions and triggers.
			foreach ((Collider a, Collider b) in starts) {
				if (!a.Usable || !b.Usable)
					continue;
				if (a.isTrigger || b.isTrigger) {
					World.SendToObject(a.gameObject, "OnTriggerEnter", b);
					World.SendToObject(b.gameObject, "OnTriggerEnter", a);
				} else {
					Bounce(a, b);
					Vector3 point = b.Closest(a.Center);
					World.SendToObject(a.gameObject, "OnCollisionEnter", new Collision { collider = b, contacts = new[] { new ContactPoint { point = point } } });
					World.SendToObject(b.gameObject, "OnCollisionEnter", new Collision { collider = a, contacts = new[] { new ContactPoint { point = point } } });
				}
			}
		}

		// The one response: two moving bodies that meet trade their speeds along the line between
		// them, as equal masses do, so a drone or a shot can push a ball.
		static void Bounce(Collider a, Collider b) {
			if (!(a.Body is Rigidbody ra) || !(b.Body is Rigidbody rb) || ra.isKinematic || rb.isKinematic)
				return;
			Vector3 n = (b.Center - a.Center).normalized;
			float closing = Vector3.Dot(ra.velocity - rb.velocity, n);
			if (closing <= 0)
				return;
			float share = 2f * closing / (ra.mass + rb.mass);
			ra.velocity = ra.velocity - n * (share * rb.mass);
			rb.velocity = rb.velocity + n * (share * ra.mass);
		}

		static bool Detects(Collider c) { return !(c.Body is Rigidbody body) || body.detectCollisions; }
	}
}
