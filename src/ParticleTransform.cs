/*
 * Pairs a particle system with a transform that is unparented before playing, so the effect keeps
 * its world position apart from its former parent.
 */
using UnityEngine;

[System.Serializable]
public struct ParticleTransform
{
    [SerializeField] public ParticleSystem particles;
    [SerializeField] public Transform transform;

    public void DeatachPlay()
    {
        transform.parent = null;
        particles.Play();
    }
}
