// Stand-in for the engine's physics: ray, sphere and trigger queries over the live colliders, with
// boxes that stay aligned with the world axes and spheres, both sized by their transform's scale.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// A sphere when radius is above 0, a box of the given size otherwise.
	/// </summary>
	public class Collider : Component {
		internal bool isTrigger;
		internal Vector3 center;
		internal Vector3 size = Vector3.one;
		internal float radius;
		internal HashSet<Collider> touching;

		Vector3 Center { get { return transform.position + transform.rotation * Scale(center); } }
		Vector3 Half { get { return Scale(size) / 2; } }
		float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

		Vector3 Scale(Vector3 v) {
			Vector3 s = transform.lossyScale;
			return new Vector3(v.x * Math.Abs(s.x), v.y * Math.Abs(s.y), v.z * Math.Abs(s.z));
		}

		/// <summary>
		/// The point of the shape nearest to p, p itself when inside.
		/// </summary>
		Vector3 Closest(Vector3 p) {
			Vector3 c = Center;
			if (radius > 0) {
				Vector3 d = p - c;
				return d.magnitude <= Radius ? p : c + d.normalized * Radius;
			}
			Vector3 h = Half;
			return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
		}

		internal float Distance(Vector3 p) {
			return (Closest(p) - p).magnitude;
		}

		internal bool Touches(Collider o) {
			if (radius > 0)
				return o.Distance(Center) <= Radius;
			if (o.radius > 0)
				return Distance(o.Center) <= o.Radius;
			Vector3 d = Center - o.Center, h = Half + o.Half;
			return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y && Math.Abs(d.z) <= h.z;
		}

		/// <summary>
		/// Distance along the unit direction d to where the ray from o enters the shape.
		/// </summary>
		internal bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal) {
			Vector3 c = Center;
			t = 0;
			normal = Vector3.zero;
			if (radius > 0) {
				Vector3 m = o - c;
				float b = Vector3.Dot(m, d), disc = b * b - m.sqrMagnitude + Radius * Radius;
				if (disc < 0)
					return false;
				t = -b - (float)Math.Sqrt(disc);
				normal = (o + d * t - c).normalized;
				return t >= 0;
			}
			Vector3 h = Half;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float oi = Axis(o, i), di = Axis(d, i), min = Axis(c, i) - Axis(h, i), max = Axis(c, i) + Axis(h, i);
				if (Math.Abs(di) < 1e-7f) {
					if (oi < min || oi > max)
						return false;
					continue;
				}
				float t1 = (min - oi) / di, t2 = (max - oi) / di;
				if (Math.Min(t1, t2) > near) {
					near = Math.Min(t1, t2);
					float side = di > 0 ? -1 : 1;
					normal = new Vector3(i == 0 ? side : 0, i == 1 ? side : 0, i == 2 ? side : 0);
				}
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
					return false;
			}
			t = near;
			return t >= 0;
		}

		static float Axis(Vector3 v, int i) {
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}
	}

	public class CharacterController : Collider {
		/// <summary>
		/// Moves one axis at a time and takes back a step that would run into a solid collider it was
		/// not already touching, so it slides along walls.
		/// </summary>
		public void Move(Vector3 motion) {
			List<Collider> before = Physics.Solids(this);
			Vector3[] steps = { new Vector3(motion.x, 0, 0), new Vector3(0, motion.y, 0), new Vector3(0, 0, motion.z) };
			foreach (Vector3 step in steps) {
				if (step.sqrMagnitude == 0)
					continue;
				transform.position += step;
				if (Physics.Solids(this).Exists(c => !before.Contains(c)))
					transform.position -= step;
			}
		}
	}

	public static class Physics {
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) {
			return Raycast(origin, direction, out hit, distance, -1);
		}

		/// <summary>
		/// The nearest hit within distance on the mask's layers; a collider that holds the origin is
		/// not hit, and triggers are.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0)
				return false;
			foreach (Collider c in Engine.Colliders()) {
				float t;
				Vector3 normal;
				if ((layerMask >> c.gameObject.layer & 1) == 0 || c.Distance(origin) == 0 || !c.Intersect(origin, d, out t, out normal) || t > distance)
					continue;
				distance = t;
				hit = new RaycastHit { collider = c, point = origin + d * t, normal = normal, distance = t };
			}
			return hit.collider != null;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return Array.FindAll(Engine.Colliders(), c => c.Distance(position) <= radius);
		}

		internal static List<Collider> Solids(Collider self) {
			return new List<Collider>(Array.FindAll(Engine.Colliders(), c => !c.isTrigger && c.gameObject != self.gameObject && c.Touches(self)));
		}

		/// <summary>
		/// Sends OnTriggerEnter to a trigger's scripts once for each collider that starts to touch it.
		/// </summary>
		internal static void CheckTriggers() {
			foreach (Collider trigger in Array.FindAll(Engine.Colliders(), c => c.isTrigger)) {
				HashSet<Collider> now = new HashSet<Collider>();
				foreach (Collider c in Engine.Colliders())
					if (c.gameObject != trigger.gameObject && c.Touches(trigger))
						now.Add(c);
				foreach (Collider c in now)
					if ((trigger.touching == null || !trigger.touching.Contains(c)) && trigger && c)
						foreach (Component b in trigger.gameObject.components.ToArray())
							if (b is MonoBehaviour)
								Engine.Send((MonoBehaviour)b, "OnTriggerEnter", c);
				trigger.touching = now;
			}
		}
	}
}
