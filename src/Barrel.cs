/*
 * When shot, the barrel detaches and plays its explosion particles. It then pushes every rigidbody
 * found in a sphere around an offset point, kills any Collideable among them and hides itself.
 * Destroying the barrel also destroys the detached particle object.
 */
using UnityEngine;

public class Barrel : Shotable
{
    [SerializeField] private ParticleTransform expolosionParticles;

    [SerializeField] private float radius = 1.5f;
    [SerializeField] private float force = 5f;
    [SerializeField] private Vector3 addPos = new Vector3(0, 0.5f, 0);
    /// <summary>
    /// Passed straight to OverlapSphere as a layer mask bitfield, so 0 matches no colliders and
    /// each set bit selects one layer.
    /// </summary>
    [SerializeField] private int mask;

    public override void ReceiveShot(in RaycastHit hitInfo, in Vector3 dir, float bulletForce)
    {
        // Detaching first keeps the effect alive after SetActive(false) below hides the barrel and
        // its children.
        expolosionParticles.DeatachPlay();

        var pos = transform.position + addPos;
        var cols = Physics.OverlapSphere(pos, radius, mask);

        foreach (var c in cols)
        {
            var collideable = Helper.TryGet<Collideable>(c.gameObject);

            if (collideable)
                collideable.OnCollision();

            c.attachedRigidbody.AddExplosionForce(force, pos, radius);
        }

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // The particles were unparented by the shot, so they are no longer destroyed along with
        // the barrel and must be removed here.
        if(expolosionParticles.transform.gameObject)
            Destroy(expolosionParticles.transform.gameObject);
    }
}
