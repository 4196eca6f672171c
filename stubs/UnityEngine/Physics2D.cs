// Stand-in for Unity's 2D physics (Rigidbody2D, colliders, contact messages): plain integration, axis-aligned box overlap.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        [NonSerialized]
        private Vector2 _force;
        [NonSerialized]
        private float _torque;
        /// <summary>How far contacts have pushed the body in the current step.</summary>
        [NonSerialized]
        internal Vector2 _pushed;

        [field: NonSerialized]
        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second about z.</summary>
        [field: NonSerialized]
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        /// <summary>A kinematic body ignores forces and does not move by itself; it keeps its velocity value.</summary>
        public bool isKinematic { get; set; }
        /// <summary>Stored only: forces act about the body's position.</summary>
        public Vector2 centerOfMass { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else _force += force;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
            Vector2 r = position - (Vector2)transform.position;
            AddTorque(r.x * force.y - r.y * force.x);
        }

        public void AddTorque(float torque)
        {
            if (!isKinematic) _torque += torque;
        }

        internal void Integrate(float dt)
        {
            // A kinematic body does not move here even when its velocity is nonzero, unlike Unity,
            // where a kinematic Rigidbody2D still moves by its velocity.
            if (!isKinematic)
            {
                Vector2 v = (velocity + (Physics2D.gravity * gravityScale + _force / mass) * dt) * (1f / (1f + drag * dt));
                // Torque is divided by mass here, whereas Unity divides it by the body's
                // rotational inertia, so the same torque turns bodies of equal mass equally
                // whatever their size.
                float w = (angularVelocity + _torque / mass * Mathf.Rad2Deg * dt) * (1f / (1f + angularDrag * dt));
                velocity = v;
                angularVelocity = w;
                var t = transform;
                if (v.x != 0f || v.y != 0f) t.position += (Vector3)(v * dt);
                if (w != 0f) t.rotation = Normalize(Quaternion.Euler(0f, 0f, w * dt) * t.rotation);
            }
            _force = Vector2.zero;
            _torque = 0f;
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public float bounciness { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The body on this object or its nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal abstract Vector2[] GetWorldCorners();

        /// <summary>
        /// Every collider meets others as the axis-aligned box around its world corners, so a
        /// rotated box collides as its larger upright bounds; Unity tests the turned shape itself.
        /// </summary>
        internal void GetBox(out Vector2 min, out Vector2 max)
        {
            var corners = GetWorldCorners();
            min = max = corners[0];
            foreach (var c in corners)
            {
                min = new Vector2(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y));
                max = new Vector2(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>The box scaled by lossyScale and turned with the transform.</summary>
        internal override Vector2[] GetWorldCorners()
        {
            var t = transform;
            Vector3 p = t.position, s = t.lossyScale;
            Quaternion r = t.rotation;
            var corners = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                float x = offset.x + size.x * (i == 1 || i == 2 ? 0.5f : -0.5f);
                float y = offset.y + size.y * (i >= 2 ? 0.5f : -0.5f);
                corners[i] = p + r * new Vector3(x * s.x, y * s.y, 0f);
            }
            return corners;
        }
    }

    public struct ContactPoint2D
    {
        /// <summary>The other collider.</summary>
        public Collider2D collider { get; internal set; }
        /// <summary>The receiver's own collider.</summary>
        public Collider2D otherCollider { get; internal set; }
        /// <summary>Points from the other collider towards the receiver's.</summary>
        public Vector2 normal { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    /// <summary>A contact as seen by the receiver: collider is the other one, otherCollider its own.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        /// <summary>The other body's velocity minus the receiver's, before the contact is resolved.</summary>
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics2D
    {
        /// <summary>Boxes this close count as touching, so resting contacts last.</summary>
        private const float Touch = 1e-4f;

        private static readonly Dictionary<Pair, Contact> _contacts = new Dictionary<Pair, Contact>();
        private static readonly List<Shape> _shapes = new List<Shape>();
        private static readonly List<Message> _messages = new List<Message>();
        private static readonly List<Pair> _ended = new List<Pair>();
        private static int _step;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// <summary>One fixed step: moves bodies, then sends trigger and collision messages and resolves solid contacts.</summary>
        internal static void Step(float dt)
        {
            _step++;
            foreach (var body in Engine.Live<Rigidbody2D>()) body.Integrate(dt);
            _shapes.Clear();
            foreach (var collider in Engine.Live<Collider2D>())
            {
                if (!collider.enabled) continue;
                var shape = new Shape { Collider = collider, Body = collider.attachedRigidbody };
                collider.GetBox(out shape.Min, out shape.Max);
                if (shape.Body != null) shape.Body._pushed = Vector2.zero;
                _shapes.Add(shape);
            }
            for (int i = 0; i < _shapes.Count; i++)
            {
                for (int j = i + 1; j < _shapes.Count; j++) Test(_shapes[i], _shapes[j]);
            }
            foreach (var entry in _contacts)
            {
                if (entry.Value.Step != _step) _ended.Add(entry.Key);
            }
            foreach (var pair in _ended)
            {
                var contact = _contacts[pair];
                _contacts.Remove(pair);
                if (pair.A == null || pair.B == null) continue;
                Rigidbody2D bodyA = pair.A.attachedRigidbody, bodyB = pair.B.attachedRigidbody;
                if (contact.Trigger)
                {
                    Queue(pair.A, bodyA, "OnTriggerExit2D", pair.B);
                    Queue(pair.B, bodyB, "OnTriggerExit2D", pair.A);
                }
                else
                {
                    Queue(pair.A, bodyA, "OnCollisionExit2D", Collision(pair.A, bodyA, pair.B, bodyB, new ContactPoint2D[0]));
                    Queue(pair.B, bodyB, "OnCollisionExit2D", Collision(pair.B, bodyB, pair.A, bodyA, new ContactPoint2D[0]));
                }
            }
            _ended.Clear();
            var messages = _messages.ToArray();
            _messages.Clear();
            foreach (var m in messages) Engine.Send(m.Target, m.Name, m.Arg);
        }

        private static void Test(Shape a, Shape b)
        {
            if (ReferenceEquals(a.Body, b.Body)) return;
            Vector2 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
            if (a.Body != null)
            {
                aMin += a.Body._pushed;
                aMax += a.Body._pushed;
            }
            if (b.Body != null)
            {
                bMin += b.Body._pushed;
                bMax += b.Body._pushed;
            }
            // How far a would have to move right, left, up or down to leave b.
            float right = bMax.x - aMin.x, left = aMax.x - bMin.x, up = bMax.y - aMin.y, down = aMax.y - bMin.y;
            if (right < -Touch || left < -Touch || up < -Touch || down < -Touch) return;
            bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
            // Kinematic and static colliders meet only as triggers, as in Unity.
            if (!trigger && !a.Dynamic && !b.Dynamic) return;

            var key = new Pair(a.Collider, b.Collider);
            Contact contact;
            bool stay = _contacts.TryGetValue(key, out contact);
            if (!stay) _contacts[key] = contact = new Contact { Trigger = trigger };
            contact.Step = _step;
            if (contact.Trigger)
            {
                string name = stay ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Queue(a.Collider, a.Body, name, b.Collider);
                Queue(b.Collider, b.Body, name, a.Collider);
                return;
            }

            // The normal points from b towards a along the axis of least penetration.
            float px = Mathf.Min(right, left), py = Mathf.Min(up, down);
            Vector2 normal = px < py ? new Vector2(right < left ? 1f : -1f, 0f) : new Vector2(0f, up < down ? 1f : -1f);
            float depth = Mathf.Min(px, py);
            // The contact array holds one point, the centre of the overlap, whereas Unity can
            // report two points for two boxes touching along an edge.
            var point = new Vector2(Mathf.Max(aMin.x, bMin.x) + Mathf.Min(aMax.x, bMax.x), Mathf.Max(aMin.y, bMin.y) + Mathf.Min(aMax.y, bMax.y)) * 0.5f;
            string message = stay ? "OnCollisionStay2D" : "OnCollisionEnter2D";
            Queue(a.Collider, a.Body, message, Collision(a.Collider, a.Body, b.Collider, b.Body,
                new[] { new ContactPoint2D { collider = b.Collider, otherCollider = a.Collider, normal = normal, point = point } }));
            Queue(b.Collider, b.Body, message, Collision(b.Collider, b.Body, a.Collider, a.Body,
                new[] { new ContactPoint2D { collider = a.Collider, otherCollider = b.Collider, normal = -normal, point = point } }));
            Resolve(a, b, normal, depth);
        }

        /// <summary>Pushes the dynamic side(s) apart and removes (or, by bounciness, reverses) the closing speed.</summary>
        private static void Resolve(Shape a, Shape b, Vector2 normal, float depth)
        {
            if (depth > 0f)
            {
                float share = a.Dynamic && b.Dynamic ? 0.5f : 1f;
                if (a.Dynamic) Push(a.Body, normal * (depth * share));
                if (b.Dynamic) Push(b.Body, normal * (-depth * share));
            }
            Vector2 va = a.Dynamic ? a.Body.velocity : Vector2.zero, vb = b.Dynamic ? b.Body.velocity : Vector2.zero;
            float closing = Vector2.Dot(va - vb, normal);
            if (closing >= 0f) return;
            float ia = a.Dynamic ? 1f / a.Body.mass : 0f, ib = b.Dynamic ? 1f / b.Body.mass : 0f;
            float impulse = -(1f + Mathf.Max(a.Collider.bounciness, b.Collider.bounciness)) * closing / (ia + ib);
            if (a.Dynamic) a.Body.velocity = va + normal * (impulse * ia);
            if (b.Dynamic) b.Body.velocity = vb - normal * (impulse * ib);
        }

        private static void Push(Rigidbody2D body, Vector2 delta)
        {
            body.transform.position += (Vector3)delta;
            body._pushed += delta;
        }

        private static Collision2D Collision(Collider2D own, Rigidbody2D ownBody, Collider2D other, Rigidbody2D otherBody, ContactPoint2D[] contacts)
        {
            Vector2 ownVelocity = ownBody != null ? ownBody.velocity : Vector2.zero;
            Vector2 otherVelocity = otherBody != null ? otherBody.velocity : Vector2.zero;
            return new Collision2D { collider = other, otherCollider = own, rigidbody = otherBody, contacts = contacts, relativeVelocity = otherVelocity - ownVelocity };
        }

        /// <summary>A message goes to the collider's object and, if different, its body's object.</summary>
        private static void Queue(Collider2D own, Rigidbody2D body, string name, object arg)
        {
            _messages.Add(new Message { Target = own.gameObject, Name = name, Arg = arg });
            if (body != null && body.gameObject != own.gameObject) _messages.Add(new Message { Target = body.gameObject, Name = name, Arg = arg });
        }

        private class Shape
        {
            public Collider2D Collider;
            public Rigidbody2D Body;
            public Vector2 Min;
            public Vector2 Max;

            public bool Dynamic { get { return Body != null && !Body.isKinematic; } }
        }

        private class Contact
        {
            public bool Trigger;
            public int Step;
        }

        private struct Message
        {
            public GameObject Target;
            public string Name;
            public object Arg;
        }

        /// <summary>An unordered pair of colliders.</summary>
        private struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D A;
            public readonly Collider2D B;

            public Pair(Collider2D a, Collider2D b)
            {
                A = a;
                B = b;
            }

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A));
            }

            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }

            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B); }
        }
    }
}
