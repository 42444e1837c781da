// Stand-in for the Unity engine: colliders as boxes around their transform, raycasts, rigid bodies that
// fall and stop where they meet another collider, triggers, and the character controller.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		// Half-size of the shape that a moving body sweeps along its path.
		internal virtual Vector3 sweepExtents { get { return bounds.extents; } }
		internal bool solid { get { return enabled && !isTrigger && !destroyed && gameObject.activeInHierarchy; } }

		// The world box around a local box that follows the transform.
		protected Bounds Box (Vector3 center, Vector3 size) {
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 8; i++) {
				Vector3 sign = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				Vector3 corner = transform.TransformPoint(center + Vector3.Scale(sign, size));
				for (int a = 0; a < 3; a++) {
					lo[a] = Math.Min(lo[a], corner[a]);
					hi[a] = Math.Max(hi[a], corner[a]);
				}
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return Box(center, size); } }
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;

		public override Bounds bounds {
			get {
				Vector3 size = new Vector3(radius * 2, radius * 2, radius * 2);
				size[direction] = Math.Max(height, radius * 2);
				return Box(center, size);
			}
		}
		// A moving capsule sweeps as the ball at its centre.
		internal override Vector3 sweepExtents { get { return Vector3.one * radius; } }
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider {
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		public override Bounds bounds { get { return Box(center, new Vector3(radius * 2, height, radius * 2)); } }

		/// <summary>Moves axis by axis, each stopped where it would go into another collider.</summary>
		public CollisionFlags Move (Vector3 motion) {
			CollisionFlags flags = CollisionFlags.None;
			Vector3 start = transform.position;
			isGrounded = false;
			for (int axis = 0; axis < 3; axis++) {
				if (motion[axis] == 0) continue;
				Vector3 d = Vector3.zero;
				d[axis] = motion[axis];
				RaycastHit hit;
				if (Physics.Sweep(this, d, out hit)) {
					d = d * hit.distance;
					if (axis != 1) flags |= CollisionFlags.Sides;
					else if (motion.y < 0) { flags |= CollisionFlags.Below; isGrounded = true; }
					else flags |= CollisionFlags.Above;
				}
				transform.position += d;
			}
			velocity = (transform.position - start) / Time.deltaTime;
			return flags;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
		[NonSerialized] internal Collider touching;
	}

	public struct ContactPoint {
		public Vector3 point, normal;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
		const float skin = 0.001f;

		public static void IgnoreCollision (Collider collider1, Collider collider2, bool ignore = true) {
			if (ignore) {
				ignored.Add((collider1, collider2));
				ignored.Add((collider2, collider1));
			} else {
				ignored.Remove((collider1, collider2));
				ignored.Remove((collider2, collider1));
			}
		}

		internal static void Clear () {
			ignored.Clear();
			triggerPairs.Clear();
		}

		static List<Collider> Colliders () {
			List<Collider> list = new List<Collider>();
			foreach (Component c in Engine.components) if (c is Collider) list.Add((Collider)c);
			return list;
		}

		static bool Meets (Collider a, Collider b) {
			return a != b && a.transform.root != b.transform.root && !ignored.Contains((a, b));
		}

		/// <summary>The nearest collider on a masked layer along the ray; colliders holding the origin are skipped.</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders()) {
				// Triggers are skipped by the solid check, whereas Unity's Raycast hits trigger
				// colliders by default (Physics.queriesHitTriggers).
				if (!c.solid || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				float t;
				Vector3 normal;
				if (RayBox(origin, dir, b.min, b.max, out t, out normal) && t <= best) {
					best = t;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = normal };
				}
			}
			return found;
		}

		// Slab test: the entry distance along d, in units of d; false when the ray misses or starts inside.
		static bool RayBox (Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal) {
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			t = 0;
			normal = Vector3.zero;
			for (int a = 0; a < 3; a++) {
				if (Math.Abs(d[a]) < 1e-9f) {
					if (o[a] < min[a] || o[a] > max[a]) return false;
					continue;
				}
				float t1 = (min[a] - o[a]) / d[a], t2 = (max[a] - o[a]) / d[a];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > near) { near = t1; axis = a; }
				far = Math.Min(far, t2);
			}
			if (near > far || far < 0 || near < 0) return false;
			t = near;
			normal[axis] = d[axis] > 0 ? -1f : 1f;
			return true;
		}

		/// <summary>Sweeps a collider's shape along d; hit.distance is the fraction of d before it meets another.</summary>
		internal static bool Sweep (Collider mover, Vector3 d, out RaycastHit hit) {
			hit = new RaycastHit { distance = 1f };
			Vector3 center = mover.bounds.center, e = mover.sweepExtents;
			bool found = false;
			foreach (Collider c in Colliders()) {
				if (!c.solid || !Meets(mover, c)) continue;
				Bounds b = c.bounds;
				float t;
				Vector3 normal;
				if (RayBox(center, d, b.min - e, b.max + e, out t, out normal) && t <= 1f && (!found || t < hit.distance)) {
					found = true;
					Vector3 at = center + d * t;
					hit = new RaycastHit { collider = c, distance = t, normal = normal, point = at - Vector3.Scale(normal, e) };
				}
			}
			if (found) hit.distance = Math.Max(0f, hit.distance - skin / Math.Max(d.magnitude, skin));
			return found;
		}

		/// <summary>One physics step: bodies fall and move, stop where they meet a collider, and triggers report.</summary>
		internal static void Step () {
			float dt = Time.fixedDeltaTime;
			foreach (Component comp in Engine.components.ToArray()) {
				Rigidbody body = comp as Rigidbody;
				if (body == null || body.isKinematic || body.destroyed || !body.gameObject.activeInHierarchy) continue;
				if (body.useGravity) body.velocity += gravity * dt;
				Vector3 d = body.velocity * dt;
				Collider own = body.GetComponent<Collider>();
				RaycastHit hit;
				if (own == null || !own.solid || !Sweep(own, d, out hit)) {
					body.transform.position += d;
					body.touching = null;
					continue;
				}
				body.transform.position += d * hit.distance;
				Collider was = body.touching;
				body.touching = hit.collider;
				Vector3 v = body.velocity;
				// The body stops dead, with none of the bounce, friction or spin Unity would give,
				// and angularVelocity is never used.
				body.velocity = Vector3.zero;
				// Only the first step of a contact reports, and only as OnCollisionEnter. Unity
				// also sends OnCollisionStay and OnCollisionExit.
				if (was == hit.collider) continue;
				Rigidbody other = hit.collider.GetComponent<Rigidbody>();
				Vector3 relative = v - (other != null ? other.velocity : Vector3.zero);
				Report(body.gameObject, hit.collider, hit.point, hit.normal, relative);
				Report(hit.collider.gameObject, own, hit.point, -hit.normal, -relative);
			}
			Triggers();
		}

		static void Report (GameObject to, Collider other, Vector3 point, Vector3 normal, Vector3 relative) {
			Collision col = new Collision {
				gameObject = other.gameObject, relativeVelocity = relative,
				contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } }
			};
			Message(to, "OnCollisionEnter", col);
		}

		static void Message (GameObject to, string name, object arg) {
			if (to.destroyed || !to.activeInHierarchy) return;
			// Disabled behaviours get nothing here, whereas Unity sends collision and trigger
			// messages to disabled MonoBehaviours too.
			foreach (MonoBehaviour b in to.GetComponents<MonoBehaviour>())
				if (b.enabled) Engine.Call(b, name, arg);
		}

		static void Triggers () {
			List<Collider> all = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider t in all) {
				// No Rigidbody is needed on either side, whereas Unity reports trigger events only
				// when at least one collider of the pair has one.
				if (!t.isTrigger || !t.enabled || !t.gameObject.activeInHierarchy) continue;
				Bounds tb = t.bounds;
				foreach (Collider c in all)
					if (c.solid && Meets(t, c) && tb.Intersects(c.bounds)) now.Add((t, c));
			}
			foreach ((Collider, Collider) pair in now) {
				string name = triggerPairs.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Message(pair.Item1.gameObject, name, pair.Item2);
				Message(pair.Item2.gameObject, name, pair.Item1);
			}
			foreach ((Collider, Collider) pair in triggerPairs) {
				if (now.Contains(pair)) continue;
				Message(pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
				Message(pair.Item2.gameObject, "OnTriggerExit", pair.Item1);
			}
			triggerPairs = now;
		}
	}
}
