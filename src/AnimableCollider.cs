/*
 * Wraps a serialized Animation so other components can start and stop it, and passes each trigger
 * entry on this object to subscribers of EventOnCollisionEnter.
 */
using System;
using UnityEngine;

public class AnimableCollider : MonoBehaviour
{
    [SerializeField] private new Animation animation;

    public event Action<Collider> EventOnCollisionEnter;

    public void Play()
    {
        animation.Play();
    }

    public void Stop()
    {
        animation.Stop();
    }

    private void OnTriggerEnter(Collider collision)
    {
        EventOnCollisionEnter?.Invoke(collision);
    }
}
