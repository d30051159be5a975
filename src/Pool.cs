/*
 * Reuses component instances: Get pops a stored instance or instantiates the prefab and activates
 * it either way, and Return deactivates an instance and stores it for later.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Pool<T> where T : Component
{
    [SerializeField] private T prefab;

    /// <summary>
    /// Not serialized, so it starts empty each run and holds only the instances passed to Return.
    /// </summary>
    private Stack<T> freeInstances = new Stack<T>();

    public Vector3 PrefabScale => prefab.transform.localScale;

    public virtual T Get()
    {
        T t;

        if (freeInstances.Count > 0)
            t = freeInstances.Pop();
        else
            t = GameObject.Instantiate(prefab);

        t.gameObject.SetActive(true);

        return t;
    }

    public virtual void Return(T instance)
    {
        instance.gameObject.SetActive(false);
        freeInstances.Push(instance);
    }
}
