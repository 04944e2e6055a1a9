// Stand-in for the Unity engine (UnityEngine): Bounds, RaycastHit, ControllerColliderHit, Collider,
// BoxCollider, SphereCollider, CharacterController (moves on a flat ground at y = 0), Rigidbody
// (forces give a velocity the frame loop applies), Camera (projection, world-to-camera, screen and
// viewport points).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }
        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;
        public Vector3 point, normal, moveDirection;
        public float moveLength;
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        /// <summary>World axis-aligned bounds of the (turned, scaled) box.</summary>
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 e = Vector3.Scale(t.lossyScale, size * 0.5f), ext = Vector3.zero;
                foreach (Vector3 axis in new[] { new Vector3(e.x, 0, 0), new Vector3(0, e.y, 0), new Vector3(0, 0, e.z) })
                {
                    Vector3 r = t.rotation * axis;
                    ext += new Vector3(Math.Abs(r.x), Math.Abs(r.y), Math.Abs(r.z));
                }
                return new Bounds(t.TransformPoint(center), ext * 2f);
            }
        }
    }

    /// <summary>A ball round its object's position: its bounds stay the same however it turns.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                // The ball is always centred on the object's position. Unity's SphereCollider has
                // a center offset that moves its bounds; this class has no such field.
                return new Bounds(transform.position, Vector3.one * r * 2f);
            }
        }
    }

    /// <summary>Moves freely above a flat ground at y = 0: the bottom of the capsule stops there, grounded.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
        [NonSerialized] bool grounded;
        [NonSerialized] Vector3 lastVelocity;
        [NonSerialized] CollisionFlags flags;
        [NonSerialized] float fallSpeed;
        public bool isGrounded { get { return grounded; } }
        public Vector3 velocity { get { return lastVelocity; } }
        public CollisionFlags collisionFlags { get { return flags; } }
        public override Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(2f * radius * s.x, height * s.y, 2f * radius * s.z)); }
        }
        /// <summary>Grounded (CollisionFlags.Below) when a move that does not go up ends with the bottom on the ground.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 before = transform.position, p = before + motion;
            float bottom = p.y + (center.y - height * 0.5f) * transform.lossyScale.y;
            // The ground plane at y = 0 is the only thing the controller meets here. Other
            // colliders are passed through and no OnControllerColliderHit is sent, whereas Unity's
            // Move stops at, and reports, any collider in the way.
            if (bottom < 0f) { p.y -= bottom; bottom = 0f; }
            grounded = bottom <= 0.001f && motion.y <= 0f;
            flags = grounded ? CollisionFlags.Below : CollisionFlags.None;
            transform.position = p;
            lastVelocity = Time.deltaTime > 0 ? (p - before) / Time.deltaTime : Vector3.zero;
            return flags;
        }
        /// <summary>Moves at speed (units a second) on the plane, falling under gravity; true when grounded.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            fallSpeed = grounded ? 0f : fallSpeed - 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, Math.Min(fallSpeed, -0.01f), speed.z) * Time.deltaTime);
            return grounded;
        }
    }

    /// <summary>AddForce changes the velocity (Force and Acceleration over one fixed step of 0.02 s); each frame moves by it.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f, drag;
        public bool useGravity = true, isKinematic;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float k = mode == ForceMode.Force ? Time.fixedDeltaTime / mass : mode == ForceMode.Acceleration ? Time.fixedDeltaTime : mode == ForceMode.Impulse ? 1f / mass : 1f;
            // The velocity changes at once here, even on a kinematic body. Unity gathers forces
            // and applies them in the next physics step, and forces do not move kinematic bodies.
            velocity += force * k;
        }
        /// <summary>With gravity it falls, and stops on the ground at y = 0 (its collider's bottom, if any).</summary>
        internal void Simulate(float dt)
        {
            if (isKinematic || dt <= 0f) return;
            if (useGravity) velocity.y -= 9.81f * dt;
            if (drag > 0f) velocity *= Mathf.Clamp01(1f - drag * dt);
            Vector3 p = transform.position + velocity * dt;
            if (useGravity)
            {
                Collider c = GetComponent<Collider>();
                float below = c != null && c.enabled ? transform.position.y - c.bounds.min.y : 0f;
                // Only the plane y = 0 stops the fall, and other colliders are not met. Unity has
                // no such built-in ground and collides the body with the scene's colliders.
                // Gravity here is a fixed 9.81 downward rather than Unity's Physics.gravity.
                if (p.y - below < 0f) { p.y = below; if (velocity.y < 0f) velocity.y = 0f; }
            }
            transform.position = p;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, orthographicSize = 5f;
        public bool orthographic;
        [NonSerialized] Matrix4x4? projection, worldToCamera;

        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main { get { return Array.Find(allCameras, c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (GameObject go in Engine.scene.ToArray())
                    if (go.activeInHierarchy) foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) list.Add(c);
                return list.ToArray();
            }
        }
        /// <summary>The whole screen.</summary>
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }
        public float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (projection.HasValue) return projection.Value;
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                Matrix4x4 m = Matrix4x4.identity;
                float n = nearClipPlane, f = farClipPlane;
                m.m00 = 1f / (orthographicSize * aspect); m.m11 = 1f / orthographicSize; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n);
                return m;
            }
            set { projection = value; }
        }
        public void ResetProjectionMatrix() { projection = null; }
        /// <summary>OpenGL convention: the camera looks down its -z.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
            set { worldToCamera = value; }
        }

        /// <summary>x, y in 0..1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = Math.Abs(clip.w) < 1e-8f ? 1e-8f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { Vector3 v = WorldToViewportPoint(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            Vector3 near = inv.MultiplyPoint(new Vector3(nx, ny, -1f)), d = inv.MultiplyPoint(new Vector3(nx, ny, 1f)) - near;
            float t = Math.Abs(d.z) < 1e-8f ? 0f : (-position.z - near.z) / d.z;
            return worldToCameraMatrix.inverse.MultiplyPoint(near + d * t);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z)); }
    }
}
