// Stand-in for Unity's physics (UnityEngine), plain: colliders are boxes around their objects,
// Linecast crosses those boxes, a CharacterController walks on the ground plane y = 0 and stops at
// the solid colliders of other objects, and the engine sends trigger and particle contacts
// (Engine.Contacts). Also LayerMask and Camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        /// <summary>The size of the box before the object's scale and rotation.</summary>
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Bounds bounds
        {
            get
            {
                Vector3 size = LocalSize;
                Vector3 s = transform.localScale;
                for (Transform t = transform.parent; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
                Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
                Quaternion r = transform.rotation;
                Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
                Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), ext * 2f);
            }
        }

        internal bool Live { get { return IsAlive && enabled && !gameObject.isPrefab && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalSize { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        bool grounded;

        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }

        public bool isGrounded { get { return grounded; } }

        /// <summary>Moves by motion; the solid colliders of other objects stop the walk, the ground (y = 0) the fall.</summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Walk(new Vector3(motion.x, 0, 0));
            Walk(new Vector3(0, 0, motion.z));
            transform.position += new Vector3(0, motion.y, 0);
            float bottom = bounds.min.y;
            grounded = bottom <= 1e-4f;
            if (bottom < 0) transform.position += new Vector3(0, -bottom, 0);
        }

        /// <summary>One step along an axis; a live solid collider of another object that the step enters stops it where the two touch.</summary>
        void Walk(Vector3 step)
        {
            Bounds from = bounds;
            transform.position += step;
            Vector3 u = step.normalized;
            foreach (Collider c in Engine.LiveColliders())
            {
                if (c.isTrigger || c.transform.root == transform.root || Overlap(from, c.bounds) || !Overlap(bounds, c.bounds)) continue;
                Bounds to = bounds, other = c.bounds;
                transform.position -= u * (Math.Abs(Vector3.Dot(to.extents + other.extents, u)) - Vector3.Dot(other.center - to.center, u));
            }
        }

        /// <summary>Whether two boxes overlap by more than a touch.</summary>
        static bool Overlap(Bounds a, Bounds b) { return new Bounds(a.center, a.size - Vector3.one * 2e-3f).Intersects(b); }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>The nearest live collider on a layer of the mask that the segment enters.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            Vector3 d = end - start;
            foreach (Collider c in Engine.LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t;
                if (!Enter(c.bounds, start, d, out t) || t >= best) continue;
                best = t;
                hitInfo.point = start + d * t;
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }

        /// <summary>Where in 0..1 the segment enters the box; a start inside the box does not count.</summary>
        static bool Enter(Bounds b, Vector3 s, Vector3 d, out float enter)
        {
            float t0 = 0f, t1 = 1f;
            enter = 0f;
            Vector3 lo = b.min, hi = b.max;
            float[] so = { s.x, s.y, s.z }, dd = { d.x, d.y, d.z }, l = { lo.x, lo.y, lo.z }, h = { hi.x, hi.y, hi.z };
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (so[i] < l[i] || so[i] > h[i]) inside = false;
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (so[i] < l[i] || so[i] > h[i]) return false;
                    continue;
                }
                float a = (l[i] - so[i]) / dd[i], c = (h[i] - so[i]) / dd[i];
                if (a > c) { float tmp = a; a = c; c = tmp; }
                t0 = Math.Max(t0, a);
                t1 = Math.Min(t1, c);
                if (t0 > t1) return false;
            }
            enter = t0;
            return !inside;
        }
    }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        internal static readonly string[] names = new string[32];

        internal static void ResetNames()
        {
            Array.Clear(names, 0, names.Length);
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }

        static LayerMask() { ResetNames(); }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int i = NameToLayer(n);
                if (i >= 0) m |= 1 << i;
            }
            return m;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }
}
