/*
 * When the linked human dies, every listed rigidbody stops being kinematic and is thrown with a
 * random share of its configured force and torque.
 */
using UnityEngine;

public class ObjectDropper : MonoBehaviour
{
    [SerializeField] private DropObject[] objects;
    [SerializeField] private Human human;

    private void Start()
    {
        human.EventOnKilled += OnKilled;
    }

    private void OnKilled()
    {
        foreach (var o in objects)
            o.Drop();
    }

    [System.Serializable]
    public struct DropObject
    {
        [SerializeField] private Rigidbody rbody;
        [SerializeField] private Vector3 force;
        [SerializeField] private Vector3 torque;

        public void Drop()
        {
            rbody.isKinematic = false;
            // Random.value lies in [0, 1], so a drop gets from none to all of the configured
            // impulse, e.g. 0.5 gives half; force and torque draw separate values.
            rbody.AddForce(force * Random.value, ForceMode.Impulse);
            rbody.AddRelativeTorque(torque * Random.value, ForceMode.Impulse);
        }
    }
}
