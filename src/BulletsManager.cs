/*
 * Counts bullets in flight through the static Bullet start and stop events and returns each
 * stopped bullet to the pool. It signals when the count falls back to zero, and shooting is
 * allowed only while no bullets are live.
 */
using System;
using UnityEngine;

public class BulletsManager : Singleton<BulletsManager>
{
    [SerializeField] private BulletPool pool;

    public BulletPool Pool => pool;
    public int LiveBullets { get; private set; }

    public bool CanShot => LiveBullets == 0;

    public event Action EventOnLastBulletStop;

    private void Start()
    {
        // These are static events; every start must be matched by a stop, otherwise LiveBullets
        // stays above zero and CanShot stays false.
        Bullet.EventOnStart += (Bullet b) => LiveBullets++;
        Bullet.EventOnStop += (Bullet b) =>
        {
            LiveBullets--;
            pool.Return(b);

            if (LiveBullets == 0)
                EventOnLastBulletStop?.Invoke();
        };
    }

    [Serializable] public class BulletPool : Pool<Bullet> { }
}
