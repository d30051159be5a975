/*
 * Unity component that fires a pooled bullet along the path's points toward its target, and can be
 * dropped into physics.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [Header("References")]
    [SerializeField] protected Path path;
    [SerializeField] protected ParticleSystem onShot;
    [SerializeField] protected Rigidbody rbody;
    
    [Header("Settings")] 
    [SerializeField] private float force = 5;
    [SerializeField] private float bulletSpeed = 5;
    
    public void Shot()
    {
        onShot.Play();
        // Stays null when the path has no target.
        Shotable shotable = null;
        if (path.Target)
            shotable = Helper.TryGet<Shotable>(path.Target.gameObject);

        Bullet bullet = BulletsManager.Instance.Pool.Get();
        bullet.Shot(path.Points, bulletSpeed, shotable, force, path.HitInfo);
    }

    public void Drop()
    {
        // Hands the body to physics so it falls; the path is then switched off.
        rbody.isKinematic = false;
        path.Active = false;
    }
}
