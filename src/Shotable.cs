/*
 * Base for anything a bullet can hit; subclasses react in ReceiveShot and may call ChangeLayer to
 * move onto newLayer when changedLayerOnShot is set.
 */
using UnityEngine;

public abstract class Shotable : MonoBehaviour
{
    [SerializeField] protected bool changedLayerOnShot = false;
    [SerializeField] protected int newLayer = 10;

    public abstract void ReceiveShot(in RaycastHit hitInfo, in Vector3 dir, float bulletForce);

    protected void ChangeLayer()
    {
        if (changedLayerOnShot)
            this.gameObject.layer = newLayer;
    }
}
