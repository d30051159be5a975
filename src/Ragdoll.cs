/*
 * Switches a set of rigidbodies between physics-driven and kinematic. Setting Active to true makes
 * every part non-kinematic and zeroes its velocities; false makes them kinematic. Start applies
 * the serialized starting state.
 */
using UnityEngine;

public class Ragdoll : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private bool active;

    [Header("References")]
    [SerializeField] private Rigidbody[] parts;

    public bool Active
    {
        get { return active; }
        set
        {
            active = value;
            Set(!value);
            
            if (value)
                ResetRbody();
        }
    }

    void Start()
    {
        Active = active;
    }

    void Set(bool value)
    {
        foreach (var p in parts)
            p.isKinematic = value;
    }

    private void ResetRbody()
    {
        foreach (var p in parts)
            p.velocity = p.angularVelocity = Vector3.zero;
    }
}
