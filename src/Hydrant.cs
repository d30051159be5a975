/*
 * When shot while enabled, the hydrant turns on and animates its spray colliders and particles for
 * lifetime seconds. Anything a spray trigger touches is killed if it is a Collideable and pushed
 * sideways away from the hydrant. When the timer runs out, the spray stops and the component
 * disables itself.
 */
using UnityEngine;

public class Hydrant : Shotable
{
    [SerializeField] private float force = 1000f;
    [SerializeField] private float lifetime = 5f;
    [SerializeField] private AnimableCollider[] colliders;
    [SerializeField] private ParticleSystem[] particles;

    /// <summary>
    /// Seconds of spray left; zero or less means idle.
    /// </summary>
    private float timer;

    public override void ReceiveShot(in RaycastHit hitInfo, in Vector3 dir, float bulletForce)
    {
        if (enabled)
        {
            foreach (var c in colliders)
            {
                c.gameObject.SetActive(true);
                c.Play();

                // Removed first, so a second shot while spraying keeps a single handler until the
                // spray ends.
                c.EventOnCollisionEnter -= OnCollision;
                c.EventOnCollisionEnter += OnCollision;
            }

            foreach (var p in particles)
            {
                p.Play();
            }

            // A shot during the spray restarts the full lifetime instead of adding to it.
            timer = lifetime;
            ChangeLayer();
        }
    }

    private void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                foreach (var p in particles)
                {
                    p.Stop();
                }

                foreach (var c in colliders)
                {
                    c.gameObject.SetActive(false);
                    c.EventOnCollisionEnter -= OnCollision;
                }

                // Update stops running once the component is disabled, and ReceiveShot checks
                // enabled, so the hydrant cannot spray again.
                enabled = false;
            }
        }
    }

    private void OnCollision(Collider collider)
    {
        var col = Helper.TryGet<Collideable>(collider.gameObject);

        if (col)
        {
            col.OnCollision();
            // The vertical part is dropped so the push is purely sideways; e.g. a target 3 to the
            // right and 4 ahead is pushed with force along (0.6, 0, 0.8).
            var direction = collider.transform.position - transform.position;
            collider.attachedRigidbody.AddForce(new Vector3(direction.x, 0, direction.z).normalized * force, ForceMode.Force);
        }
    }
}
