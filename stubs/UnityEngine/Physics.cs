// Stands in for the engine: plain physics. A body that is not kinematic falls with gravity and
// moves by its velocity, with no collision response; colliders report when they start to touch.
// A BoxCollider's axes are the world's, whatever its object's rotation; sizes ignore scale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The Force mode here ignores mass and scales by Time.deltaTime; in Unity, Force divides by
    /// the body's mass and scales by the physics timestep, and Impulse divides by mass.
    /// </summary>
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        /// <summary>
        /// Force acts for one frame, Impulse at once; a kinematic body ignores both.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
                velocity += force * (mode == ForceMode.Force ? Time.deltaTime : 1);
        }

        /// <summary>
        /// The position is ignored, so no torque results; Unity's AddForceAtPosition also spins the
        /// body when the position is off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // The torque goes straight into angularVelocity with no inertia tensor, as Unity would
            // apply.
            if (!isKinematic)
                angularVelocity += transform.rotation * torque * (mode == ForceMode.Force ? Time.deltaTime : 1);
        }

        /// <summary>
        /// Pushes away from the centre, weaker with distance, and not at all beyond the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            if (away.magnitude <= explosionRadius)
                AddForce(away.normalized * (explosionForce * (1 - away.magnitude / explosionRadius)));
        }
    }

    public abstract class Collider : Component
    {
        const float Touch = 1e-4f;

        public bool isTrigger;

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        internal Vector3 WorldCenter(Vector3 center) => transform.position + transform.rotation * center;
        internal abstract Vector3 ClosestPoint(Vector3 point);
        internal abstract bool Overlaps(Collider other);

        /// <summary>
        /// Distance along a unit direction to the surface; a ray that starts inside or on the
        /// collider does not hit it.
        /// </summary>
        internal bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = default;
            return (ClosestPoint(origin) - origin).magnitude > Touch && Enter(origin, direction, ref distance, ref normal);
        }

        protected abstract bool Enter(Vector3 origin, Vector3 direction, ref float distance, ref Vector3 normal);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            var offset = point - WorldCenter(center);
            return offset.magnitude <= radius ? point : WorldCenter(center) + offset.normalized * radius;
        }

        internal override bool Overlaps(Collider other) => (other.ClosestPoint(WorldCenter(center)) - WorldCenter(center)).magnitude <= radius;

        protected override bool Enter(Vector3 origin, Vector3 direction, ref float distance, ref Vector3 normal)
        {
            var offset = origin - WorldCenter(center);
            float along = Vector3.Dot(offset, direction), gap = Vector3.Dot(offset, offset) - radius * radius;
            if (along > 0 || along * along < gap)
                return false;
            distance = -along - MathF.Sqrt(along * along - gap);
            normal = (origin + direction * distance - WorldCenter(center)).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 Min => WorldCenter(center) - size * 0.5f;
        Vector3 Max => WorldCenter(center) + size * 0.5f;

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 min = Min, max = Max;
            return new Vector3(Math.Clamp(point.x, min.x, max.x), Math.Clamp(point.y, min.y, max.y), Math.Clamp(point.z, min.z, max.z));
        }

        internal override bool Overlaps(Collider other)
        {
            if (other is not BoxCollider box)
                return other.Overlaps(this);
            return Enumerable.Range(0, 3).All(i => Min[i] <= box.Max[i] && box.Min[i] <= Max[i]);
        }

        protected override bool Enter(Vector3 origin, Vector3 direction, ref float distance, ref Vector3 normal)
        {
            Vector3 min = Min, max = Max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                        return false;
                    continue;
                }
                float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
                if (Math.Min(a, b) > near)
                {
                    near = Math.Min(a, b);
                    normal = Vector3.zero;
                    normal[i] = -Math.Sign(direction[i]);
                }
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near >= 0 && near <= far;
        }
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The nearest active collider on a layer of the mask within maxDistance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (var collider in Colliders(layerMask))
                if (collider.Cast(origin, direction, out var distance, out var normal) && distance <= maxDistance
                    && (hitInfo.collider is null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = collider, point = origin + direction * distance, normal = normal, distance = distance };
            return hitInfo.collider is not null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();
        }

        static IEnumerable<Collider> Colliders(int layerMask) => Object.FindObjectsOfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0);

        /// <summary>
        /// Moves the bodies, then tells both sides of each pair that starts to touch: triggers when
        /// either side is one and a body takes part, collisions when a body is not kinematic.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            // Gravity is fixed here and cannot be turned off per body, unlike Unity's settable
            // Physics.gravity and Rigidbody.useGravity. angularVelocity is never applied, so
            // bodies never rotate.
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                body.velocity += gravity * deltaTime;
                body.transform.position += body.velocity * deltaTime;
            }

            var colliders = Object.FindObjectsOfType<Collider>();
            touching.RemoveWhere(pair => !colliders.Contains(pair.Item1) || !colliders.Contains(pair.Item2) || !pair.Item1.Overlaps(pair.Item2));
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // A pair that keeps touching gets no further message, and separating sends
                    // nothing; Unity also sends the Stay and Exit messages.
                    if (touching.Contains((a, b)) || !a.Overlaps(b))
                        continue;
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger ? !bodyA && !bodyB : !(bodyA && !bodyA.isKinematic) && !(bodyB && !bodyB.isKinematic))
                        continue;
                    touching.Add((a, b));
                    Send(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision { gameObject = b.gameObject });
                    Send(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision { gameObject = a.gameObject });
                }
        }

        static void Send(Collider collider, string message, object argument)
        {
            foreach (var behaviour in collider.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Call(behaviour, message, argument);
        }
    }
}
