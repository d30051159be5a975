/*
 * A Human carrying weapons. Each shot event fires all its weapons and sets the Shot animation
 * trigger. When killed, it stops listening for shots and drops every weapon.
 */
using UnityEngine;

public class WeaponHuman : Human
{
    [Header("References")]
    [SerializeField] private Weapon[] weapons;

    protected override void Awake()
    {
        base.Awake();
        InputManager.Instance.EventOnShot += OnShot;
    }

    private void OnShot()
    {
        foreach(var w in weapons)
            w.Shot();

        animator.SetTrigger("Shot");
    }

    protected override void Kill()
    {
        base.Kill();
        // After base.Kill, the dead character no longer fires on later shot events.
        InputManager.Instance.EventOnShot -= OnShot;

        foreach (var w in weapons)
            w.Drop();
    }
}
