// Stand-in for the Unity engine's 2D physics: BoxCollider2D, EdgeCollider2D, Rigidbody2D, and
// each fixed step moving bodies by their velocity and sending OnTriggerEnter2D/OnTriggerExit2D
// to both sides of collider pairs that start or stop overlapping. No other physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// <summary>The collider's convex pieces as world-space polygons (2 points for a segment).</summary>
        internal abstract List<Vector2[]> WorldShapes();

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (Vector2[] shape in WorldShapes())
                {
                    foreach (Vector2 p in shape)
                    {
                        minX = Mathf.Min(minX, p.x);
                        minY = Mathf.Min(minY, p.y);
                        maxX = Mathf.Max(maxX, p.x);
                        maxY = Mathf.Max(maxY, p.y);
                    }
                }
                var center = new Vector3((minX + maxX) / 2, (minY + maxY) / 2, transform.position.z);
                return new Bounds(center, new Vector3(maxX - minX, maxY - minY, 0));
            }
        }

        /// <summary>The body this collider moves with: on its object or a parent.</summary>
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + offset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override List<Vector2[]> WorldShapes()
        {
            float x = size.x / 2, y = size.y / 2;
            return new List<Vector2[]>
            {
                new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) }
            };
        }
    }

    /// <summary>A chain of segments through its points.</summary>
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override List<Vector2[]> WorldShapes()
        {
            var shapes = new List<Vector2[]>();
            for (int i = 0; i + 1 < points.Length; i++)
            {
                shapes.Add(new[] { World(points[i]), World(points[i + 1]) });
            }
            return shapes;
        }
    }

    /// <summary>A body moved by its velocity each fixed step; a force changes the velocity.</summary>
    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Mass is fixed at 1 here, so AddForce changes velocity by force times fixedDeltaTime.
        /// Unity's Rigidbody2D has a settable mass.
        /// </summary>
        const float mass = 1f;
        public Vector2 velocity;
        // Linear drag as set on a prefab's body: it slows the body each fixed step.
        public float drag;

        public void AddForce(Vector2 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }
    }

    internal static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching.Clear();

        internal static void Simulate(float dt)
        {
            var colliders = new List<Collider2D>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.Live)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Rigidbody2D body)
                    {
                        // Only drag and velocity move a body in this stub, and it never applies
                        // gravity. Unity's Rigidbody2D also falls under gravity, with gravityScale
                        // 1 by default.
                        body.velocity *= 1f / (1f + body.drag * dt);
                        body.transform.position += (Vector3)(body.velocity * dt);
                    }
                    else if (c is Collider2D col && col.enabled)
                    {
                        colliders.Add(col);
                    }
                }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D a = colliders[i].attachedRigidbody, b = colliders[j].attachedRigidbody;
                    // Every overlapping pair counts as a trigger contact here, and the bodies are
                    // never pushed apart. Unity sends OnTriggerEnter2D and OnTriggerExit2D only
                    // when one of the two colliders is a trigger; otherwise it pushes the bodies
                    // apart and sends OnCollision messages instead.
                    if ((a != null || b != null) && a != b && Overlap(colliders[i], colliders[j]))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach (var pair in now)
            {
                if (!before.Contains(pair))
                {
                    Send(pair.Item1, "OnTriggerEnter2D", pair.Item2);
                    Send(pair.Item2, "OnTriggerEnter2D", pair.Item1);
                }
            }
            foreach (var pair in before)
            {
                if (!now.Contains(pair))
                {
                    Send(pair.Item1, "OnTriggerExit2D", pair.Item2);
                    Send(pair.Item2, "OnTriggerExit2D", pair.Item1);
                }
            }
        }

        /// <summary>Sends the message to the scripts on the collider's object and its body's object.</summary>
        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to.destroyed || !to.gameObject.Live)
            {
                return;
            }
            GameObject self = to.gameObject;
            Rigidbody2D body = to.attachedRigidbody;
            foreach (GameObject go in new[] { self, body != null && body.gameObject != self ? body.gameObject : null })
            {
                if (go == null)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed && go.Live)
                    {
                        mb.SendMessageNow(message, other);
                    }
                }
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            foreach (Vector2[] p in a.WorldShapes())
            {
                foreach (Vector2[] q in b.WorldShapes())
                {
                    if (!Separated(p, q) && !Separated(q, p))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Whether an edge normal (or a segment's own direction) of p separates p from q.</summary>
        static bool Separated(Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 edge = p[(i + 1) % p.Length] - p[i];
                if (Gap(new Vector2(-edge.y, edge.x), p, q) || (p.Length == 2 && Gap(edge, p, q)))
                {
                    return true;
                }
            }
            return false;
        }

        static bool Gap(Vector2 axis, Vector2[] p, Vector2[] q)
        {
            if (axis.magnitude < 1e-9f)
            {
                return false;
            }
            float minP = float.MaxValue, maxP = float.MinValue, minQ = float.MaxValue, maxQ = float.MinValue;
            foreach (Vector2 v in p)
            {
                float d = Vector2.Dot(axis, v);
                minP = Mathf.Min(minP, d);
                maxP = Mathf.Max(maxP, d);
            }
            foreach (Vector2 v in q)
            {
                float d = Vector2.Dot(axis, v);
                minQ = Mathf.Min(minQ, d);
                maxQ = Mathf.Max(maxQ, d);
            }
            return maxP < minQ || maxQ < minP;
        }
    }
}
