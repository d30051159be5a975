/*
 * Turns on a ragdoll at the first shot and can change its layer, then disables itself so that
 * later shots are ignored.
 */
using UnityEngine;

public class ShotableRagdoll : Shotable
{
    [SerializeField] private Ragdoll ragdoll;

    public override void ReceiveShot(in RaycastHit hitInfo, in Vector3 dir, float bulletForce)
    {
        if(enabled)
        {
            ragdoll.Active = true;
            enabled = false;
            ChangeLayer();
        }
    }
}
