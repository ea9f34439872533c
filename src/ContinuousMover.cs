/*
 * Moves the object back and forth in local space between origin and target at a constant speed,
 * and can also spin it. Start places it at origin. Each frame, dir picks which end it heads for,
 * and dir flips once the object comes within moveAccuracy of an end.
 */
using UnityEngine;

public class ContinuousMover : MonoBehaviour
{
    public bool move;
    public Vector3 target = Vector3.up;
    public Vector3 origin;
    public float speed = 1f;

    private int dir = 1;
    private float moveAccuracy = 0.1f;

    public bool rotate;
    public Vector3 rotAxis;
    public float rotSpeed;

    private void Start()
    {
        transform.localPosition = origin;
    }

    private void Update()
    {
        if (move)
        {
            transform.localPosition += ((dir == 1 ? target : origin) - transform.localPosition).normalized * speed * Time.deltaTime;
            if (Vector3.Distance(transform.localPosition, origin) < moveAccuracy)
            {
                dir = 1;
            }
            else if (Vector3.Distance(transform.localPosition, target) < moveAccuracy)
            {
                dir = -1;
            }
        }
        
        if (rotate)
        {
            // rotSpeed is in turns per second, so 0.5 gives 180 degrees per second.
            transform.Rotate(rotAxis, rotSpeed * Time.deltaTime * 360);
        }
    }
}
