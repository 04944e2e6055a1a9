// Stand-in for the MeleeWeaponTrail asset (global namespace): while Emit is set it records the
// weapon's positions as a trail that fades after lifeTime; the trail lives in its own object _o.
using System.Collections.Generic;
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public bool Emit;
    public float lifeTime = 0.5f;
    /// <summary>The trail's points (world positions, newest last) and their creation times.</summary>
    public List<Vector3> points = new List<Vector3>();
    private readonly List<float> times = new List<float>();
    protected GameObject _o;

    public virtual void Start()
    {
        _o = new GameObject("Trail");
    }

    public virtual void Update()
    {
        while (times.Count > 0 && Time.time - times[0] > lifeTime)
        {
            times.RemoveAt(0);
            points.RemoveAt(0);
        }
        if (Emit)
        {
            points.Add(transform.position);
            times.Add(Time.time);
        }
    }
}
