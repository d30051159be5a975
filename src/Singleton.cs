/*
 * Gives each subclass a static Instance, which is found in the scene the first time it is asked
 * for. Awake destroys the whole GameObject of any later duplicate.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // The lazy lookup lets other components use Instance from their own Awake before
                // this one's Awake has run, as InputManager and GameManager do with each other.
                instance = GameObject.FindObjectOfType<T>();
            }

            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (Instance == null)
        {
            instance = (T)this;
        }
        else
        {
            if (instance != this)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
