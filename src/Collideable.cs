/*
 * A shootable object that physical contact can also hit, through OnCollision.
 */
using UnityEngine;

public abstract class Collideable : Shotable
{
    public abstract void OnCollision();
}
