/*
 * Shared helpers for travel time and for finding a component on a hit object or its parents.
 */
using UnityEngine;

public static class Helper
{
    public static float CalculateTime(Vector3 a, Vector3 b, float speed)
    {
        // Time is distance over speed, e.g. 10 units at 20 per second takes 0.5 s; a speed of 0
        // gives infinity.
        return (b - a).magnitude / speed;
    }

    public static T TryGet<T>(GameObject gO) where T : Component
    {
        T result = gO.GetComponentInParent<T>();

        if (!result)
            result = gO.GetComponent<T>();

        return result;
    }
}
