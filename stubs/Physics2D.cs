// Stand-in for Unity's 2D physics: every collider is an axis-aligned box. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs a frame of 2D physics over the enabled colliders of active objects: dynamic bodies fall
    /// and move, are pushed out of overlapping colliders, and then contact pairs get Enter, Stay
    /// and Exit messages. Raycasts test the same boxes, and rotation and scale are ignored
    /// throughout.
    /// </summary>
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        public Vector2 velocity = Vector2.zero;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset = Vector2.zero;

        public Rigidbody2D attachedRigidbody
        {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) {
                        return body;
                    }
                }
                return null;
            }
        }

        internal abstract Vector2 LocalMin();
        internal abstract Vector2 LocalMax();

        internal void GetBounds(out Vector2 min, out Vector2 max)
        {
            Vector2 p = transform.position;
            min = p + LocalMin() + offset;
            max = p + LocalMax() + offset;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalMin() { return size * -0.5f; }
        internal override Vector2 LocalMax() { return size * 0.5f; }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        /// <summary>
        /// The capsule is handled as a full box of size with square corners, unlike Unity's, whose
        /// ends are rounded.
        /// </summary>
        internal override Vector2 LocalMin() { return size * -0.5f; }
        internal override Vector2 LocalMax() { return size * 0.5f; }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2 LocalMin()
        {
            Vector2 min = points.Length > 0 ? points[0] : Vector2.zero;
            foreach (Vector2 p in points) {
                min = new Vector2(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y));
            }
            return min;
        }

        internal override Vector2 LocalMax()
        {
            Vector2 max = points.Length > 0 ? points[0] : Vector2.zero;
            foreach (Vector2 p in points) {
                max = new Vector2(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y));
            }
            return max;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>
        /// Names beyond Unity's built-in ones get the next free layer from 8 on first use.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            // For example, the first new name gets 8 + 5 - 5 = 8 and the next gets 9; Unity
            // instead returns -1 for a name with no layer, and its GetMask skips such names.
            if (!layers.TryGetValue(layerName, out int layer)) {
                layer = 8 + layers.Count - 5;
                layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames) {
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public static class Physics2D
    {
        private const float ContactMargin = 0.01f;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        internal static void Clear()
        {
            contacts.Clear();
        }

        /// <summary>
        /// The layer collision matrix: colliders on two ignored layers neither push nor touch each other.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) {
                ignoredLayers.Add((layer1, layer2));
                ignoredLayers.Add((layer2, layer1));
            }
            else {
                ignoredLayers.Remove((layer1, layer2));
                ignoredLayers.Remove((layer2, layer1));
            }
        }

        private static bool Ignored(Collider2D a, Collider2D b)
        {
            return ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));
        }

        private static List<Collider2D> Colliders()
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (GameObject go in Engine.objects) {
                if (!go.destroyed && go.activeInHierarchy) {
                    foreach (Component c in go.components) {
                        if (c is Collider2D collider && collider.enabled) {
                            found.Add(collider);
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Moves dynamic bodies, pushes them out of solid colliders, then sends the contact messages.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            List<Collider2D> colliders = Colliders();
            Rigidbody2D[] bodies = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
            HashSet<Rigidbody2D> moved = new HashSet<Rigidbody2D>();
            for (int i = 0; i < colliders.Count; i++) {
                Collider2D own = colliders[i];
                Rigidbody2D body = bodies[i];
                // A dynamic body moves only through a solid collider in this list, so a body with
                // only trigger colliders or no collider gets no gravity or velocity, and Kinematic
                // bodies are never moved by velocity here, unlike Unity, which moves both.
                if (body is null || body.bodyType != RigidbodyType2D.Dynamic || own.isTrigger) {
                    continue;
                }
                if (moved.Add(body)) {
                    body.velocity += gravity * body.gravityScale * deltaTime;
                    body.transform.position += (Vector3)(body.velocity * deltaTime);
                }
                // Other bodies first, then the tiles, so a body pushed by another ends outside the ground.
                foreach (bool tiles in new[] { false, true }) {
                    for (int j = 0; j < colliders.Count; j++) {
                        if (!colliders[j].isTrigger && !ReferenceEquals(bodies[j], body) && (bodies[j] is null) == tiles && !Ignored(own, colliders[j])) {
                            PushOut(body, own, colliders[j]);
                        }
                    }
                }
            }

            Vector2[] min = new Vector2[colliders.Count];
            Vector2[] max = new Vector2[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) {
                colliders[i].GetBounds(out min[i], out max[i]);
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    // Body types are not checked, so a Static or Kinematic body touching a
                    // collider with no body still gets collision messages, which Unity by default
                    // does not send.
                    if ((bodies[i] is null && bodies[j] is null) || ReferenceEquals(bodies[i], bodies[j]) || Ignored(colliders[i], colliders[j]) ||
                        min[i].x > max[j].x + ContactMargin || min[j].x > max[i].x + ContactMargin ||
                        min[i].y > max[j].y + ContactMargin || min[j].y > max[i].y + ContactMargin) {
                        continue;
                    }
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    now.Add((a, b));
                    Send(a, b, contacts.Contains((a, b)) ? "Stay2D" : "Enter2D");
                }
            }
            foreach ((Collider2D a, Collider2D b) in contacts) {
                if (!now.Contains((a, b))) {
                    Send(a, b, "Exit2D");
                }
            }
            contacts = now;
        }

        private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            own.GetBounds(out Vector2 aMin, out Vector2 aMax);
            other.GetBounds(out Vector2 bMin, out Vector2 bMax);
            float left = aMax.x - bMin.x;
            float right = bMax.x - aMin.x;
            float down = aMax.y - bMin.y;
            float up = bMax.y - aMin.y;
            if (left <= 0f || right <= 0f || down <= 0f || up <= 0f) {
                return;
            }
            float dx = left < right ? -left : right;
            float dy = down < up ? -down : up;
            Vector2 v = body.velocity;
            if (System.Math.Abs(dx) < System.Math.Abs(dy)) {
                body.transform.position += new Vector3(dx, 0f, 0f);
                v.x = 0f;
            }
            else {
                body.transform.position += new Vector3(0f, dy, 0f);
                v.y = 0f;
            }
            body.velocity = v;
        }

        private static void Send(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            SendTo(a, message, trigger ? b : new Collision2D { collider = b });
            SendTo(b, message, trigger ? a : new Collision2D { collider = a });
        }

        private static void SendTo(Collider2D receiver, string message, object argument)
        {
            List<GameObject> targets = new List<GameObject> { receiver.gameObject };
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject) {
                targets.Add(body.gameObject);
            }
            foreach (GameObject target in targets) {
                foreach (Component c in target.components.ToArray()) {
                    if (c is MonoBehaviour mb && !mb.destroyed) {
                        Engine.Send(mb, message, argument);
                    }
                }
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> results = new List<RaycastHit2D>();
            RaycastHit2D nearest = default(RaycastHit2D);
            Cast(origin, direction, distance, layerMask, results);
            foreach (RaycastHit2D hit in results) {
                if (!nearest || hit.distance < nearest.distance) {
                    nearest = hit;
                }
            }
            return nearest;
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance)
        {
            results.Clear();
            Cast(origin, direction, distance, contactFilter.useLayerMask ? (int)contactFilter.layerMask : ~0, results);
            return results.Count;
        }

        private static void Cast(Vector2 origin, Vector2 direction, float distance, int layerMask, List<RaycastHit2D> results)
        {
            direction = direction.normalized;
            foreach (Collider2D collider in Colliders()) {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) {
                    continue;
                }
                collider.GetBounds(out Vector2 min, out Vector2 max);
                float enter = 0f;
                float exit = distance;
                if (!Slab(origin.x, direction.x, min.x, max.x, ref enter, ref exit) ||
                    !Slab(origin.y, direction.y, min.y, max.y, ref enter, ref exit)) {
                    continue;
                }
                results.Add(new RaycastHit2D { point = origin + direction * enter, distance = enter, collider = collider });
            }
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (System.Math.Abs(direction) < 1E-07f) {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            enter = System.Math.Max(enter, System.Math.Min(t1, t2));
            exit = System.Math.Min(exit, System.Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
