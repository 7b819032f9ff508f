// Stand-in for Unity's 2D physics (Box2D): Rigidbody2D, Collider2D, CircleCollider2D, BoxCollider2D, Collision2D,
// RaycastHit2D, Physics2D and LayerMask. A plain step: bodies move by their velocity, slow bodies fall
// asleep to an exact zero, overlapping shapes (circles and axis-aligned boxes) get the trigger/collision messages and
// solid contacts push a dynamic body out and reflect its velocity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Stand-in for UnityEngine.Rigidbody2D: moved by Physics2D.Simulate.</summary>
	public class Rigidbody2D : Component
	{
		private Vector2 m_velocity;
		private Vector2 m_force;
		private float m_mass = 1f;
		private bool m_isKinematic;
		private float m_slowTime;

		/// <summary>Registers the body with the physics step.</summary>
		public Rigidbody2D()
		{
			Physics2D.Register(this);
		}

		/// <summary>Linear velocity in world units per second.</summary>
		public Vector2 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; }
		}

		/// <summary>Mass used by AddForce.</summary>
		public float mass
		{
			get { return m_mass; }
			set { m_mass = value; }
		}

		/// <summary>A kinematic body moves by its velocity only: no forces, no contact response.</summary>
		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}

		/// <summary>Adds a force applied over the next physics step (velocity += force / mass * dt).</summary>
		public void AddForce(Vector2 force)
		{
			m_force += force;
			m_slowTime = 0f;
		}

		/// <summary>Wakes the body: restarts its sleep timer.</summary>
		public void WakeUp()
		{
			m_slowTime = 0f;
		}

		/// <summary>One step of motion: forces, then position, for a live body.</summary>
		internal void Integrate(float step)
		{
			if (!m_isKinematic)
			{
				if (m_force.x != 0f || m_force.y != 0f)
				{
					m_velocity += m_force / m_mass * step;
				}
			}
			m_force = Vector2.zero;
			if (m_velocity.x != 0f || m_velocity.y != 0f)
			{
				Vector3 pos = transform.position;
				pos.x += m_velocity.x * step;
				pos.y += m_velocity.y * step;
				transform.position = pos;
			}
		}

		/// <summary>Sleep rule: a dynamic body slower than the tolerance for TIME_TO_SLEEP gets a velocity of exactly zero.</summary>
		internal void UpdateSleep(float step)
		{
			if (m_isKinematic)
			{
				return;
			}
			if (m_velocity.sqrMagnitude < Physics2D.LINEAR_SLEEP_TOLERANCE * Physics2D.LINEAR_SLEEP_TOLERANCE)
			{
				m_slowTime += step;
				if (m_slowTime >= Physics2D.TIME_TO_SLEEP)
				{
					m_velocity = Vector2.zero;
				}
			}
			else
			{
				m_slowTime = 0f;
			}
		}
	}

	/// <summary>Stand-in for UnityEngine.Collider2D: a shape that reports overlaps.</summary>
	public class Collider2D : Behaviour
	{
		private bool m_isTrigger;
		private Vector2 m_offset;

		/// <summary>Registers the collider with the physics step.</summary>
		public Collider2D()
		{
			Physics2D.Register(this);
		}

		/// <summary>A trigger reports OnTrigger*2D and never pushes.</summary>
		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		/// <summary>Local offset of the shape from its transform.</summary>
		public Vector2 offset
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		/// <summary>The Rigidbody2D on this object or the nearest parent holding one.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}

		/// <summary>World centre of the shape (offset scaled and rotated by the transform).</summary>
		internal Vector2 WorldCenter()
		{
			Transform t = transform;
			Vector3 scaled = Vector3.Scale(new Vector3(m_offset.x, m_offset.y, 0f), t.lossyScale);
			return (Vector2)(t.position + t.rotation * scaled);
		}

		/// <summary>The world shape: a circle (halfExtents.x = radius) or an axis-aligned box.</summary>
		internal virtual bool GetShape(out Vector2 center, out Vector2 halfExtents)
		{
			center = WorldCenter();
			halfExtents = Vector2.zero;
			return false;
		}
	}

	/// <summary>Stand-in for UnityEngine.CircleCollider2D.</summary>
	public class CircleCollider2D : Collider2D
	{
		private float m_radius = 0.5f;

		/// <summary>Radius in local units (scaled by the larger of the x/y scale).</summary>
		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		/// <summary>Circle: returns true, halfExtents.x is the world radius.</summary>
		internal override bool GetShape(out Vector2 center, out Vector2 halfExtents)
		{
			center = WorldCenter();
			Vector3 s = transform.lossyScale;
			float r = m_radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			halfExtents = new Vector2(r, r);
			return true;
		}
	}

	/// <summary>Stand-in for UnityEngine.BoxCollider2D (axis-aligned).</summary>
	public class BoxCollider2D : Collider2D
	{
		private Vector2 m_size = new Vector2(1f, 1f);

		/// <summary>Size in local units.</summary>
		public Vector2 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		/// <summary>Box: returns false, halfExtents are the world half sizes.</summary>
		internal override bool GetShape(out Vector2 center, out Vector2 halfExtents)
		{
			center = WorldCenter();
			Vector3 s = transform.lossyScale;
			halfExtents = new Vector2(Mathf.Abs(m_size.x * s.x) * 0.5f, Mathf.Abs(m_size.y * s.y) * 0.5f);
			return false;
		}
	}

	/// <summary>Stand-in for UnityEngine.Collision2D: what a receiver of OnCollision*2D is told about the other side.</summary>
	public class Collision2D
	{
		internal Collider2D m_collider;
		internal Rigidbody2D m_rigidbody;

		/// <summary>The other body's GameObject, else the other collider's.</summary>
		public GameObject gameObject
		{
			get
			{
				if (m_rigidbody != null)
				{
					return m_rigidbody.gameObject;
				}
				return m_collider != null ? m_collider.gameObject : null;
			}
		}

		/// <summary>Transform of gameObject.</summary>
		public Transform transform
		{
			get
			{
				GameObject go = gameObject;
				return go != null ? go.transform : null;
			}
		}
	}

	/// <summary>Stand-in for UnityEngine.RaycastHit2D.</summary>
	public struct RaycastHit2D
	{
		internal Collider2D m_collider;
		internal Vector2 m_point;
		internal Vector2 m_normal;
		internal float m_distance;

		/// <summary>The collider hit (null when nothing was hit).</summary>
		public Collider2D collider { get { return m_collider; } }

		/// <summary>World point of the hit.</summary>
		public Vector2 point { get { return m_point; } set { m_point = value; } }

		/// <summary>Surface normal at the hit.</summary>
		public Vector2 normal { get { return m_normal; } set { m_normal = value; } }

		/// <summary>Distance from the origin (0 when the origin is inside the shape).</summary>
		public float distance { get { return m_distance; } set { m_distance = value; } }

		/// <summary>True when something was hit.</summary>
		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.m_collider != null;
		}
	}

	/// <summary>Stand-in for UnityEngine.LayerMask over a fixed table of the layer names the game uses.</summary>
	public struct LayerMask
	{
		private static readonly string[] s_layerNames = CreateLayerNames();

		private static string[] CreateLayerNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Player";
			names[9] = "Enemy";
			names[10] = "Wall";
			names[11] = "Block";
			names[12] = "Bullet";
			names[13] = "LaserBarrier";
			return names;
		}

		/// <summary>Layer index of a name, -1 when unknown.</summary>
		public static int NameToLayer(string layerName)
		{
			if (layerName == null)
			{
				return -1;
			}
			return Array.IndexOf(s_layerNames, layerName);
		}

		/// <summary>Mask with the bits of the named layers set (unknown names ignored).</summary>
		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null)
			{
				throw new ArgumentNullException("layerNames");
			}
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	/// <summary>Stand-in for UnityEngine.Physics2D: queries and the plain step the frame loop calls.</summary>
	public class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		/// <summary>Speed below which a body counts as resting (Box2D's linear sleep tolerance).</summary>
		internal const float LINEAR_SLEEP_TOLERANCE = 0.01f;

		/// <summary>Seconds a body must rest before its velocity is set to exactly zero.</summary>
		internal const float TIME_TO_SLEEP = 0.5f;

		private static readonly List<Collider2D> s_colliders = new List<Collider2D>();
		private static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
		private static readonly Dictionary<Collider2D, int> s_ids = new Dictionary<Collider2D, int>(ReferenceEqualityComparer.Instance);
		private static int s_nextId;
		private static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		/// <summary>An overlapping pair seen in a step.</summary>
		private sealed class Contact
		{
			public long key;
			public Collider2D a;
			public Collider2D b;
			public Rigidbody2D bodyA;
			public Rigidbody2D bodyB;
			public bool isTrigger;
			public Vector2 normal;
		}

		/// <summary>A live collider's shape for one step.</summary>
		private struct Shape
		{
			public Collider2D collider;
			public Rigidbody2D body;
			public bool isCircle;
			public Vector2 center;
			public Vector2 half;
			public int id;
		}

		/// <summary>Host hook: adds a new collider to the registry (its constructor calls this).</summary>
		internal static void Register(Collider2D collider)
		{
			s_colliders.Add(collider);
			s_ids[collider] = s_nextId++;
		}

		/// <summary>Host hook: adds a new body to the registry (its constructor calls this).</summary>
		internal static void Register(Rigidbody2D body)
		{
			s_bodies.Add(body);
		}

		/// <summary>Host hook: forgets every collider, body and contact (engine reset).</summary>
		public static void ResetState()
		{
			s_colliders.Clear();
			s_bodies.Clear();
			s_ids.Clear();
			s_contacts.Clear();
		}

		private static bool IsLive(GameObject go)
		{
			return go != null && go.activeInHierarchy;
		}

		private static bool IsLive(Collider2D collider)
		{
			return collider != null && collider.enabled && IsLive(collider.gameObject);
		}

		private static bool IsLive(Rigidbody2D body)
		{
			return body != null && IsLive(body.gameObject);
		}

		/// <summary>Host hook: one physics step of the given seconds: move bodies, solve contacts, send the 2D messages.</summary>
		public static bool Simulate(float step)
		{
			// Drop destroyed entries (Unity null semantics).
			s_bodies.RemoveAll(b => b == null);
			for (int i = s_colliders.Count - 1; i >= 0; i--)
			{
				if (s_colliders[i] == null)
				{
					s_ids.Remove(s_colliders[i]);
					s_colliders.RemoveAt(i);
				}
			}

			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (Rigidbody2D body in s_bodies)
			{
				if (IsLive(body))
				{
					bodies.Add(body);
				}
			}
			foreach (Rigidbody2D body in bodies)
			{
				body.Integrate(step);
			}

			// Find the overlapping pairs and solve the solid ones.
			List<Shape> shapes = CollectShapes(AllLayers);
			Dictionary<long, Contact> current = new Dictionary<long, Contact>();
			List<Contact> order = new List<Contact>();
			for (int i = 0; i < shapes.Count; i++)
			{
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape sa = shapes[i];
					Shape sb = shapes[j];
					if (sa.body == null && sb.body == null)
					{
						continue;
					}
					if ((object)sa.body == (object)sb.body)
					{
						continue;
					}
					if (sa.id > sb.id)
					{
						Shape tmp = sa;
						sa = sb;
						sb = tmp;
					}
					Vector2 normal;
					float depth;
					Vector2 point;
					if (!Overlap(sa, sb, out normal, out depth, out point))
					{
						continue;
					}
					Contact contact = new Contact();
					contact.key = ((long)sa.id << 32) | (uint)sb.id;
					contact.a = sa.collider;
					contact.b = sb.collider;
					contact.bodyA = sa.body;
					contact.bodyB = sb.body;
					contact.isTrigger = sa.collider.isTrigger || sb.collider.isTrigger;
					contact.normal = normal;
					current[contact.key] = contact;
					order.Add(contact);
					if (!contact.isTrigger && Solve(sa.body, sb.body, normal, depth))
					{
						// The pushed bodies' shapes have moved: later pairs in this step see them where they are now.
						for (int k = 0; k < shapes.Count; k++)
						{
							Shape moved = shapes[k];
							if (moved.body != null && ((object)moved.body == (object)sa.body || (object)moved.body == (object)sb.body))
							{
								RefreshShape(ref moved);
								shapes[k] = moved;
							}
						}
					}
				}
			}

			foreach (Rigidbody2D body in bodies)
			{
				body.UpdateSleep(step);
			}

			// Messages: enter/stay for the pairs found, exit for the pairs gone.
			Dictionary<long, Contact> previous = s_contacts;
			s_contacts = current;
			foreach (Contact contact in order)
			{
				Contact before;
				if (previous.TryGetValue(contact.key, out before))
				{
					if (before.isTrigger != contact.isTrigger)
					{
						SendExit(before);
						SendEnterOrStay(contact, true);
					}
					else
					{
						SendEnterOrStay(contact, false);
					}
				}
				else
				{
					SendEnterOrStay(contact, true);
				}
			}
			List<long> gone = new List<long>();
			foreach (long key in previous.Keys)
			{
				if (!current.ContainsKey(key))
				{
					gone.Add(key);
				}
			}
			gone.Sort();
			foreach (long key in gone)
			{
				SendExit(previous[key]);
			}
			return true;
		}

		private static List<Shape> CollectShapes(int layerMask)
		{
			List<Shape> shapes = new List<Shape>();
			foreach (Collider2D collider in s_colliders)
			{
				if (!IsLive(collider))
				{
					continue;
				}
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				Shape shape = new Shape();
				shape.collider = collider;
				Rigidbody2D body = collider.attachedRigidbody;
				shape.body = IsLive(body) ? body : null;
				shape.id = s_ids[collider];
				RefreshShape(ref shape);
				shapes.Add(shape);
			}
			return shapes;
		}

		private static void RefreshShape(ref Shape shape)
		{
			shape.isCircle = shape.collider.GetShape(out shape.center, out shape.half);
		}

		/// <summary>Overlap test; normal points from b towards a, depth is how far a must move along it to separate.</summary>
		private static bool Overlap(Shape a, Shape b, out Vector2 normal, out float depth, out Vector2 point)
		{
			if (a.isCircle && b.isCircle)
			{
				Vector2 d = a.center - b.center;
				float r = a.half.x + b.half.x;
				float dist = d.magnitude;
				if (dist >= r)
				{
					normal = Vector2.zero;
					depth = 0f;
					point = Vector2.zero;
					return false;
				}
				normal = dist > 1E-06f ? d / dist : new Vector2(0f, 1f);
				depth = r - dist;
				point = b.center + normal * b.half.x;
				return true;
			}
			if (a.isCircle)
			{
				return CircleBox(a.center, a.half.x, b.center, b.half, out normal, out depth, out point);
			}
			if (b.isCircle)
			{
				bool hit = CircleBox(b.center, b.half.x, a.center, a.half, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			Vector2 delta = a.center - b.center;
			float ox = a.half.x + b.half.x - Mathf.Abs(delta.x);
			float oy = a.half.y + b.half.y - Mathf.Abs(delta.y);
			if (ox <= 0f || oy <= 0f)
			{
				normal = Vector2.zero;
				depth = 0f;
				point = Vector2.zero;
				return false;
			}
			if (ox < oy)
			{
				normal = new Vector2(delta.x < 0f ? -1f : 1f, 0f);
				depth = ox;
			}
			else
			{
				normal = new Vector2(0f, delta.y < 0f ? -1f : 1f);
				depth = oy;
			}
			point = (a.center + b.center) * 0.5f;
			return true;
		}

		/// <summary>Circle against an axis-aligned box; normal points from the box towards the circle.</summary>
		private static bool CircleBox(Vector2 c, float r, Vector2 boxCenter, Vector2 half, out Vector2 normal, out float depth, out Vector2 point)
		{
			Vector2 local = c - boxCenter;
			bool inside = Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y;
			if (!inside)
			{
				Vector2 closest = new Vector2(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y));
				Vector2 d = local - closest;
				float dist = d.magnitude;
				if (dist >= r)
				{
					normal = Vector2.zero;
					depth = 0f;
					point = Vector2.zero;
					return false;
				}
				normal = d / dist;
				depth = r - dist;
				point = boxCenter + closest;
				return true;
			}
			// Centre inside the box: leave through the nearest face.
			float dx = half.x - Mathf.Abs(local.x);
			float dy = half.y - Mathf.Abs(local.y);
			if (dx < dy)
			{
				normal = new Vector2(local.x < 0f ? -1f : 1f, 0f);
				depth = dx + r;
				point = boxCenter + new Vector2(normal.x * half.x, local.y);
			}
			else
			{
				normal = new Vector2(0f, local.y < 0f ? -1f : 1f);
				depth = dy + r;
				point = boxCenter + new Vector2(local.x, normal.y * half.y);
			}
			return true;
		}

		private static bool IsDynamic(Rigidbody2D body)
		{
			return body != null && !body.isKinematic;
		}

		/// <summary>Solid contact: pushes the dynamic side(s) apart and reflects the approaching velocity along the normal; false when neither side is dynamic.</summary>
		private static bool Solve(Rigidbody2D bodyA, Rigidbody2D bodyB, Vector2 normal, float depth)
		{
			bool dynA = IsDynamic(bodyA);
			bool dynB = IsDynamic(bodyB);
			if (!dynA && !dynB)
			{
				return false;
			}
			float invA = dynA ? 1f / bodyA.mass : 0f;
			float invB = dynB ? 1f / bodyB.mass : 0f;
			float invSum = invA + invB;
			if (dynA)
			{
				Move(bodyA, normal * (depth * invA / invSum));
			}
			if (dynB)
			{
				Move(bodyB, -normal * (depth * invB / invSum));
			}
			Vector2 va = bodyA != null ? bodyA.velocity : Vector2.zero;
			Vector2 vb = bodyB != null ? bodyB.velocity : Vector2.zero;
			float vn = Vector2.Dot(va - vb, normal);
			if (vn >= 0f)
			{
				return true;
			}
			// Fully elastic impulse along the normal.
			float j = -2f * vn / invSum;
			if (dynA)
			{
				bodyA.velocity = va + normal * (j * invA);
			}
			if (dynB)
			{
				bodyB.velocity = vb - normal * (j * invB);
			}
			return true;
		}

		private static void Move(Rigidbody2D body, Vector2 delta)
		{
			Transform t = body.transform;
			Vector3 pos = t.position;
			pos.x += delta.x;
			pos.y += delta.y;
			t.position = pos;
		}

		private static void SendEnterOrStay(Contact contact, bool enter)
		{
			if (contact.isTrigger)
			{
				string method = enter ? "OnTriggerEnter2D" : "OnTriggerStay2D";
				Send(contact.a, contact.bodyA, method, contact.b);
				Send(contact.b, contact.bodyB, method, contact.a);
			}
			else
			{
				string method = enter ? "OnCollisionEnter2D" : "OnCollisionStay2D";
				Send(contact.a, contact.bodyA, method, MakeCollision(contact.b, contact.bodyB));
				Send(contact.b, contact.bodyB, method, MakeCollision(contact.a, contact.bodyA));
			}
		}

		private static void SendExit(Contact contact)
		{
			if (contact.isTrigger)
			{
				Send(contact.a, contact.bodyA, "OnTriggerExit2D", contact.b);
				Send(contact.b, contact.bodyB, "OnTriggerExit2D", contact.a);
			}
			else
			{
				Send(contact.a, contact.bodyA, "OnCollisionExit2D", MakeCollision(contact.b, contact.bodyB));
				Send(contact.b, contact.bodyB, "OnCollisionExit2D", MakeCollision(contact.a, contact.bodyA));
			}
		}

		private static Collision2D MakeCollision(Collider2D other, Rigidbody2D otherBody)
		{
			Collision2D collision = new Collision2D();
			collision.m_collider = other;
			collision.m_rigidbody = otherBody;
			return collision;
		}

		/// <summary>Sends a message to the collider's GameObject and to its body's GameObject when that is another one.</summary>
		private static void Send(Collider2D self, Rigidbody2D body, string method, object arg)
		{
			if (self == null)
			{
				return;
			}
			GameObject own = self.gameObject;
			if (own != null)
			{
				own.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
			}
			if (body != null)
			{
				GameObject bodyObject = body.gameObject;
				if (bodyObject != null && (object)bodyObject != (object)own)
				{
					bodyObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		/// <summary>First hit of a ray (a zero direction tests the point); default (false) when nothing is hit.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>Every hit of a ray sorted by distance; a shape holding the origin is hit at distance 0.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			bool pointTest = dir.x == 0f && dir.y == 0f;
			foreach (Shape shape in CollectShapes(layerMask))
			{
				RaycastHit2D hit;
				if (RayShape(shape, origin, dir, pointTest, distance, out hit))
				{
					hits.Add(hit);
				}
			}
			// Stable sort by distance (registration order among equals).
			List<KeyValuePair<int, RaycastHit2D>> indexed = new List<KeyValuePair<int, RaycastHit2D>>();
			for (int i = 0; i < hits.Count; i++)
			{
				indexed.Add(new KeyValuePair<int, RaycastHit2D>(i, hits[i]));
			}
			indexed.Sort((x, y) =>
			{
				int c = x.Value.distance.CompareTo(y.Value.distance);
				return c != 0 ? c : x.Key.CompareTo(y.Key);
			});
			RaycastHit2D[] result = new RaycastHit2D[indexed.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = indexed[i].Value;
			}
			return result;
		}

		private static bool RayShape(Shape shape, Vector2 origin, Vector2 dir, bool pointTest, float maxDistance, out RaycastHit2D hit)
		{
			hit = new RaycastHit2D();
			hit.m_collider = shape.collider;
			bool inside;
			if (shape.isCircle)
			{
				inside = (origin - shape.center).sqrMagnitude <= shape.half.x * shape.half.x;
			}
			else
			{
				Vector2 l = origin - shape.center;
				inside = Mathf.Abs(l.x) <= shape.half.x && Mathf.Abs(l.y) <= shape.half.y;
			}
			if (inside)
			{
				hit.m_point = origin;
				hit.m_normal = -dir;
				hit.m_distance = 0f;
				return true;
			}
			if (pointTest)
			{
				return false;
			}
			float t;
			Vector2 normal;
			if (shape.isCircle)
			{
				Vector2 m = origin - shape.center;
				float b = Vector2.Dot(m, dir);
				float c = m.sqrMagnitude - shape.half.x * shape.half.x;
				float disc = b * b - c;
				if (b > 0f || disc < 0f)
				{
					return false;
				}
				t = -b - Mathf.Sqrt(disc);
				normal = ((origin + dir * t) - shape.center).normalized;
			}
			else
			{
				float tMin = float.NegativeInfinity;
				float tMax = float.PositiveInfinity;
				normal = Vector2.zero;
				Vector2 min = shape.center - shape.half;
				Vector2 max = shape.center + shape.half;
				for (int axis = 0; axis < 2; axis++)
				{
					float o = axis == 0 ? origin.x : origin.y;
					float d = axis == 0 ? dir.x : dir.y;
					float lo = axis == 0 ? min.x : min.y;
					float hi = axis == 0 ? max.x : max.y;
					if (d == 0f)
					{
						if (o < lo || o > hi)
						{
							return false;
						}
						continue;
					}
					float t1 = (lo - o) / d;
					float t2 = (hi - o) / d;
					float sign = -1f;
					if (t1 > t2)
					{
						float tmp = t1;
						t1 = t2;
						t2 = tmp;
						sign = 1f;
					}
					if (t1 > tMin)
					{
						tMin = t1;
						normal = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign);
					}
					if (t2 < tMax)
					{
						tMax = t2;
					}
					if (tMin > tMax)
					{
						return false;
					}
				}
				if (tMin < 0f)
				{
					return false;
				}
				t = tMin;
			}
			if (t > maxDistance)
			{
				return false;
			}
			hit.m_point = origin + dir * t;
			hit.m_normal = normal;
			hit.m_distance = t;
			return true;
		}

		/// <summary>Every collider overlapping the circle.</summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> result = new List<Collider2D>();
			Shape probe = new Shape();
			probe.isCircle = true;
			probe.center = point;
			probe.half = new Vector2(radius, radius);
			foreach (Shape shape in CollectShapes(layerMask))
			{
				Vector2 normal;
				float depth;
				Vector2 contact;
				if (Overlap(probe, shape, out normal, out depth, out contact))
				{
					result.Add(shape.collider);
				}
			}
			return result.ToArray();
		}
	}
}
