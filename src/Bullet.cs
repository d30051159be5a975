/*
 * Moves a pooled bullet along a polyline at constant speed, one segment at a time, then hides it
 * and hands the stored hit to the target. Shot resets the state and announces the start. Update
 * interpolates the current segment, and ChangeDir sets up the next one. EventOnStop fires on
 * arrival so BulletsManager can count the bullet and recycle it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] private TrailRenderer trail;

    private Shotable target;
    /// <summary>
    /// Any value of 1 or more keeps Update idle; ChangeDir sets it to 0 to start a segment.
    /// </summary>
    private float progress = 2;
    private List<Vector3> path = new List<Vector3>();
    private float time;
    private int next;
    private float speed;
    private float force;
    private RaycastHit hit;

    public static System.Action<Bullet> EventOnStart;
    public static System.Action<Bullet> EventOnStop;

    public void Shot(List<Vector3> path, float speed, Shotable target, float force, in RaycastHit hit)
    {
        gameObject.SetActive(true);

        this.path.Clear();
        this.path.AddRange(path);

        // Index of the current segment's end point; a segment runs from path[next - 1] to
        // path[next], so path needs at least two points.
        next = 1;
        this.speed = speed;
        this.target = target;
        this.hit = hit;
        this.force = force;

        ChangeDir();

        trail.Clear();

        EventOnStart?.Invoke(this);
    }

    private void Update()
    {
        if (progress < 1)
        {
            // Progress is the fraction of the segment covered; e.g. a 10-unit segment at speed 20
            // gives time 0.5, so a 1/60 s frame adds about 0.033.
            progress += (Time.deltaTime / time);
            transform.position = Vector3.Lerp(path[next - 1], path[next], progress);

            if (progress >= 1)
            {
                ++next;

                if (next < path.Count)
                    ChangeDir();
                else
                {
                    // The bullet is hidden before the target reacts, and EventOnStop fires last,
                    // so the pool gets the bullet only after the hit is delivered.
                    gameObject.SetActive(false);
                    if(target)
                        target.ReceiveShot(hit, transform.forward, force);
                    EventOnStop?.Invoke(this);
                }
            }
        }
    }

    private void ChangeDir()
    {
        transform.position = path[next - 1];
        transform.forward = path[next] - path[next - 1];
        time = Helper.CalculateTime(path[next - 1], path[next], speed);
        progress = 0;
    }
}
