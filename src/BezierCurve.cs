using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Bezier curve through the world positions of its control points, in order.
/// </summary>
public class BezierCurve : MonoBehaviour
{
    public List<Transform> Points = new List<Transform>();

    /// <summary>
    /// The point at t (0 = first control point, 1 = last), by repeated interpolation. With no
    /// control points the curve is this object's position.
    /// </summary>
    public Vector3 GetPointAt(float t)
    {
        if (Points.Count == 0)
        {
            return transform.position;
        }
        t = Mathf.Clamp(t, 0.0f, 1.0f);
        Vector3[] p = new Vector3[Points.Count];
        for (int i = 0; i < p.Length; i++)
        {
            p[i] = Points[i].position;
        }
        for (int n = p.Length - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
            {
                p[i] = p[i] + (p[i + 1] - p[i]) * t;
            }
        }
        return p[0];
    }
}
