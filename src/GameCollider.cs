/*
 * Makes a physics object kill the Collideables it bumps into, up to maxKills, and freezes its
 * rigidbody lifetime seconds after its first contact. With deactivateOnGroundCollision set,
 * touching a layer-0 object stops it from killing anything more.
 */
using UnityEngine;

public class GameCollider : MonoBehaviour
{
    [SerializeField] private Rigidbody rbody;
    [SerializeField] private float lifetime = 3f;
    [SerializeField] private int maxKills = 1;
    [SerializeField] private bool deactivateOnGroundCollision;

    /// <summary>
    /// Starts at zero, so Update does nothing until the first collision starts the countdown.
    /// </summary>
    private float lifeTimer;
    private bool active = true;
    private bool isFirstCollision = true;
    private int killCounter;

    void Update()
    {
        if (lifeTimer > 0)
        {
            lifeTimer -= Time.deltaTime;

            if (lifeTimer <= 0)
            {
                rbody.isKinematic = true;
                // Disabling the component stops Update, and nothing here enables it again.
                enabled = false;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(isFirstCollision)
        {
            lifeTimer = lifetime;
            isFirstCollision = false;
        }

        if (active)
        {
            // Layer 0 is Unity's Default layer; one contact with it ends all later kills by this
            // object.
            if (deactivateOnGroundCollision && collision.gameObject.layer == 0)
            {
                active = false;
                return;
            }
            else if(killCounter < maxKills)
            {
                var col = Helper.TryGet<Collideable>(collision.gameObject);
                if (col)
                {
                    col.OnCollision();
                    // Only contacts that found a Collideable count, so contacts with other objects
                    // do not use up maxKills.
                    killCounter++;
                }
            }
        }
    }
}
