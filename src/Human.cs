/*
 * A character that turns with the player's drag input while alive and becomes a ragdoll when shot
 * or hit. Kill stops the turning, disables the animator, turns on the ragdoll for ragdollLifetime
 * seconds and raises EventOnKilled, which Level and ObjectDropper listen to.
 */
using System;
using UnityEngine;

public class Human : Collideable
{
    [Header("Settings")]
    [SerializeField] private float ragdollLifetime = 3f;

    [Header("References")]
    [SerializeField] protected Ragdoll ragdoll;
    [SerializeField] protected Animator animator;

    private float ragdollTimer;

    public event Action EventOnKilled;

    protected virtual void Awake()
    {
        InputManager.Instance.EventOnRotation += OnRotate;
    }

    protected void OnRotate(float delta)
    {
        transform.eulerAngles += new Vector3(0, delta, 0);
    }

    public override void ReceiveShot(in RaycastHit hit, in Vector3 dir, float force)
    {
        Kill();
        // Kill has already made the ragdoll bodies non-kinematic, so the impulse on the hit
        // collider's rigidbody pushes that body part.
        hit.collider.attachedRigidbody.AddForceAtPosition(dir * force, hit.point, ForceMode.Impulse);
    }

    public override void OnCollision()
    {
        Kill();
    }

    protected virtual void Kill()
    {
        // Unsubscribing stops the dead body from turning with later drags.
        InputManager.Instance.EventOnRotation -= OnRotate;

        animator.enabled = false;
        ragdoll.Active = true;
        ragdollTimer = ragdollLifetime;

        EventOnKilled?.Invoke();
    }

    protected virtual void Update()
    {
        if (ragdollTimer > 0)
        {
            ragdollTimer -= Time.deltaTime;

            if (ragdollTimer <= 0)
                ragdoll.Active = false;
        }
    }

    public void OnReset()
    {
        ragdoll.Active = false;
        animator.enabled = true;
    }
}
