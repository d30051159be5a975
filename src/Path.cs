/*
 * Each frame, traces a beam from this object along its forward axis, raycasting only against the
 * layers listed in layers and reflecting off hits until the length budget runs out. Hitting a
 * non-ricochet layer ends the trace and sets Target. The points feed the line renderer, coloured
 * by the last matched layer's gradient, and Start must build the mask first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Path : MonoBehaviour
{

    [Header("References")]
    [SerializeField] private LineRenderer lineRenderer;
    [Header("Layers")]
    [SerializeField] private LayerGradient[] layers;
    [Header("Settings")]
    [SerializeField] private float length = 50f;


    public Collider Target { get; private set; }
    public List<Vector3> Points { get; private set; } = new List<Vector3>();
    private int mask;

    public bool Active
    {
        get { return gameObject.activeInHierarchy; }
        set { gameObject.SetActive(value); }
    }
    RaycastHit hitInfo;
    public RaycastHit HitInfo
    {
        get { return hitInfo; }
        private set { this.hitInfo = value; }
    }


    private void Start()
    {
        foreach (LayerGradient layerGradient in layers)
            mask |= 1 << layerGradient.layer;
    }
    public void Update()
    {
        Target = null;
        Points.Clear();
        float dist = length;
        Vector3 dir = transform.forward;
        Vector3 pos = transform.position;

        LayerGradient layerGradient = null;
        bool stopped = false;
        while (dist > 0)
        {
            Points.Add(pos);
            if (Physics.Raycast(pos, dir, out hitInfo, dist, mask))
            {
                // Each segment spends its length from the budget, so with length 50 and a hit at
                // 20 the reflected ray may travel 30 more.
                dist -= hitInfo.distance;
                pos = hitInfo.point;
                dir = Vector3.Reflect(dir, hitInfo.normal).normalized;
                foreach (LayerGradient i in layers)
                {
                    if (hitInfo.collider.gameObject.layer == i.layer)
                    {
                        layerGradient = i;

                        if (!layerGradient.isRecochetable)
                        {
                            // The hit point is added here because breaking out skips the add at
                            // the top of the next pass.
                            Points.Add(pos);
                            Target = hitInfo.collider;
                            stopped = true;
                            break;
                        }
                    }
                }

                if (stopped)
                    break;
            }
            else
            {
                // With no hit, the beam ends at the full remaining distance along the current
                // direction.
                Points.Add(pos + dir * dist);
                break;
            }
        }

        Vector3[] points = GetArray(Points.Count);

        for (int i = 0; i < Points.Count; i++)
        {
            points[i] = Points[i];
        }
        lineRenderer.positionCount = Points.Count;
        lineRenderer.SetPositions(points);
        // When nothing was hit, layerGradient is still null and the first entry's gradient is
        // used.
        lineRenderer.colorGradient = layerGradient == null ? layers[0].gradient : layerGradient.gradient;

    }

    private static readonly Dictionary<int, Vector3[]> arrayBuffer = new Dictionary<int, Vector3[]>();

    /// <summary>
    /// All Path instances share one array per point count through the static dictionary, so a
    /// repeated count reuses its array instead of allocating every frame.
    /// </summary>
    private static Vector3[] GetArray(int length)
    {
        Vector3[] array;
        if (!arrayBuffer.TryGetValue(length, out array))
        {
            array = new Vector3[length];
            arrayBuffer.Add(length, array);
        }
        return array;
    }

    [System.Serializable]
    public class LayerGradient
    {
        [SerializeField] public int layer;
        [SerializeField] public Gradient gradient;
        [SerializeField] public bool isRecochetable;
    }
}
