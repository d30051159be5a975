/*
 * An on-screen tip that destroys itself on the first rotation or shot event and unsubscribes from
 * both, so InputManager holds no handler of it afterwards.
 */
using UnityEngine;

public class Tip : MonoBehaviour
{
    [SerializeField] private int level;

    public int Level => level;

    private void Awake()
    {
        InputManager.Instance.EventOnRotation += OnRotation;
        InputManager.Instance.EventOnShot += OnExit;
    }

    private void OnRotation(float d)
    {
        OnExit();
    }

    public void OnExit()
    {
        InputManager.Instance.EventOnRotation -= OnRotation;
        InputManager.Instance.EventOnShot -= OnExit;
        Destroy(gameObject);
    }
}
