/*
 * Moves an object outward along the line from a center point through its local position, and back
 * again. The first Expand fixes origin and direction for all later calls, and Retract does nothing
 * before that.
 */
using UnityEngine;

public class LocalMover : MonoBehaviour
{
    public bool expanded = false;
    bool initialized = false;
    public Vector3 origin;
    public Vector3 dir;
    void Start()
    {
        Debug.Log(name + ": " + transform.localPosition);
    }

    public void Expand(float dist, float center_x = float.NaN, float center_y = float.NaN, float center_z = float.NaN)
    {
        if (expanded)
            return;

        if (initialized == false)
        {
            origin = transform.localPosition;
            dir = (origin - new Vector3(center_x, center_y, center_z)).normalized;
            initialized = true;
        }

        // For example, origin (2,0,0), center (0,0,0) and dist 3 give direction (1,0,0) and
        // position (5,0,0).
        transform.localPosition = origin + dir * dist;
        expanded = true;
    }

    public void Retract()
    {
        if (initialized == false)
        {
            return;
        }

        transform.localPosition = origin;
        expanded = false;
    }
}
