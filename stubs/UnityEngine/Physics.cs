// Stand-in for the Unity engine's physics: box colliders as oriented boxes, raycasts, sphere overlap, and plain
// rigidbodies that fall when not resting, move by their velocity, hand it to a free body they run into and report
// OnCollisionEnter to both sides with one contact point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1 }

	public static class LayerMask
	{
		/// <summary>Layer names by number: Unity's built-in ones; the host names its own.</summary>
		public static readonly string[] names = new string[32];
		static LayerMask() { new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water" }.CopyTo(names, 0); }
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
		internal virtual Physics.Box WorldBox() => default;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Physics.Box WorldBox()
		{
			var s = Vector3.Scale(size, transform.lossyScale);
			var r = transform.rotation;
			return new Physics.Box
			{
				c = transform.TransformPoint(center),
				ax = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
				h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f,
			};
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Force mode changes velocity at once by force times the fixed step over mass, where
			// Unity accumulates the force and applies it at the next physics step.
			if (!isKinematic) velocity += (mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime) / mass;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint { public Vector3 point; }

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.attachedRigidbody;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float Tolerance = 1e-4f, RestProbe = 0.002f, MaxSubstep = 0.01f;
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal struct Box
		{
			public Vector3 c, h;
			public Vector3[] ax;
			public Vector3 Closest(Vector3 p)
			{
				Vector3 q = c;
				for (int i = 0; i < 3; i++) q += ax[i] * Mathf.Clamp(Vector3.Dot(p - c, ax[i]), -h[i], h[i]);
				return q;
			}
		}

		static IEnumerable<Collider> Colliders() =>
			Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

		/// <summary>Whether two boxes overlap by more than <paramref name="depth"/> (a negative depth also counts boxes that far apart).</summary>
		static bool Overlap(Box a, Box b, float depth)
		{
			var axes = new List<Vector3>(a.ax.Concat(b.ax));
			foreach (var u in a.ax) foreach (var v in b.ax) { var x = Vector3.Cross(u, v); if (x.magnitude > 1e-4f) axes.Add(x.normalized); }
			Vector3 d = b.c - a.c;
			foreach (var l in axes)
			{
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) { ra += a.h[i] * Math.Abs(Vector3.Dot(a.ax[i], l)); rb += b.h[i] * Math.Abs(Vector3.Dot(b.ax[i], l)); }
				if (Math.Abs(Vector3.Dot(d, l)) > ra + rb - depth) return false;
			}
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			float best = maxDistance;
			foreach (var col in Colliders())
			{
				if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
				var b = col.WorldBox();
				// With tmin starting at 0, a ray whose origin lies inside a box hits it at
				// distance 0, unlike Unity, whose raycasts do not detect a collider they start
				// inside.
				float tmin = 0, tmax = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float e = Vector3.Dot(b.ax[i], b.c - ray.origin), f = Vector3.Dot(b.ax[i], ray.direction);
					if (Math.Abs(f) > 1e-7f)
					{
						float t1 = (e + b.h[i]) / f, t2 = (e - b.h[i]) / f;
						tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
						miss = tmin > tmax;
					}
					else miss = Math.Abs(e) > b.h[i];
				}
				if (!miss && tmin <= best && (hitInfo.collider is null || tmin < best))
				{
					best = tmin;
					hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = col };
				}
			}
			return hitInfo.collider is not null;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) =>
			Colliders().Where(c => Vector3.Distance(c.WorldBox().Closest(position), position) <= radius).ToArray();

		/// <summary>One fixed step for every free body.</summary>
		internal static void Step(float dt)
		{
			var cols = Colliders();
			touching.RemoveWhere(p => !cols.Contains(p.Item1) || !cols.Contains(p.Item2) || !Overlap(p.Item1.WorldBox(), p.Item2.WorldBox(), -0.01f));
			foreach (var rb in Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
			{
				if (rb.isKinematic || rb.destroyed) continue;
				var col = rb.GetComponent<Collider>();
				if (col != null && !col.enabled) col = null;
				var others = cols.Where(c => c != col).ToList();
				Transform t = rb.transform;
				bool resting = false;
				if (col != null)
				{
					t.position += Vector3.down * RestProbe;
					resting = others.Any(o => Overlap(col.WorldBox(), o.WorldBox(), Tolerance));
					t.position += Vector3.up * RestProbe;
				}
				if (!resting) rb.velocity += gravity * dt;
				else if (rb.velocity.y < 0) rb.velocity.y = 0;
				Vector3 move = rb.velocity * dt;
				if (move.magnitude < 1e-7f) continue;
				if (col == null) { t.position += move; continue; }
				int n = (int)Math.Ceiling(move.magnitude / MaxSubstep);
				Vector3 step = move / n;
				for (int k = 0; k < n; k++)
				{
					Vector3 p0 = t.position;
					t.position = p0 + step;
					var hit = others.FirstOrDefault(o => Overlap(col.WorldBox(), o.WorldBox(), Tolerance));
					if (hit == null) continue;
					float lo = 0, hi = 1;
					for (int i = 0; i < 8; i++)
					{
						float mid = (lo + hi) / 2;
						t.position = p0 + step * mid;
						if (Overlap(col.WorldBox(), hit.WorldBox(), Tolerance)) hi = mid; else lo = mid;
					}
					t.position = p0 + step * lo;
					var other = hit.attachedRigidbody;
					if (other != null && !other.isKinematic) other.velocity = rb.velocity;
					rb.velocity = Vector3.zero;
					Touch(col, hit);
					break;
				}
			}
		}

		static void Touch(Collider a, Collider b)
		{
			if (!touching.Add((a, b)) | !touching.Add((b, a))) return;
			var point = new ContactPoint { point = b.WorldBox().Closest(a.WorldBox().c) };
			Report(a, b, point);
			Report(b, a, point);
		}

		static void Report(Collider self, Collider other, ContactPoint point)
		{
			var collision = new Collision { collider = other, contacts = new[] { point } };
			// Disabled scripts get no OnCollisionEnter here, unlike Unity, which sends collision
			// messages to disabled MonoBehaviours as well.
			foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (mb.enabled && self.gameObject.activeInHierarchy) Engine.Send(mb, "OnCollisionEnter", collision);
		}
	}
}
