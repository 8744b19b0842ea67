/*
 * Makes the camera trail a target on x and y independently, with a dead zone per axis. Following
 * on an axis starts when the gap from the offset point exceeds the radius, and stops only once the
 * gap falls below radius times keepDistance. Each physics step moves the camera by the fraction
 * speed of the gap, and Init places the camera on the target once.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private float radiusX = 1;
    [SerializeField] private float radiusY = 1;
    [SerializeField] private float speed = 0.1f;
    [SerializeField, Range(0f, 1f)] private float keepDistance = 0.5f;

    [SerializeField] private Transform toFollow;
    [SerializeField] private Vector2 offset;

    private bool followX;
    private bool followY;

    public void Init()
    {
        Vector3 tof = toFollow.position;
        transform.position = new Vector3(tof.x, tof.y, transform.position.z);
    }

    private void FixedUpdate()
    {
        // Gap from the camera's offset point to the target; a positive x means the target is to
        // the right.
        Vector2 distance = (Vector2)toFollow.position - ((Vector2)transform.position + offset);

        // Example: with radiusX 1 and keepDistance 0.5, following begins past a 1 unit gap and
        // continues until the gap is under 0.5; between those values the previous state is kept.
        if (Mathf.Abs(distance.x) > radiusX)
        {
            followX = true;
        }
        else if (Mathf.Abs(distance.x) < radiusX * keepDistance)
        {
            followX = false;
        }

        if (followX)
        {
            // Each step closes speed (a fraction) of the gap; once the gap is no larger than speed
            // it snaps to the target's x less offset, where the follow was heading.
            if (Mathf.Abs(distance.x) > speed)
            {
                transform.position += new Vector3(distance.x, 0, 0) * speed;
            }
            else
            {
                transform.position = new Vector3(toFollow.position.x - offset.x, transform.position.y, transform.position.z);
            }
        }

        if (Mathf.Abs(distance.y) > radiusY)
        {
            followY = true;
        }
        else if (Mathf.Abs(distance.y) < radiusY * keepDistance)
        {
            followY = false;
        }

        if (followY)
        {
            if (Mathf.Abs(distance.y) > speed)
            {
                transform.position += new Vector3(0, distance.y, 0) * speed;
            }
            else
            {
                transform.position = new Vector3(transform.position.x, toFollow.position.y - offset.y, transform.position.z);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Draws the dead zone box centered on the offset point, two radii wide and two radii high.
        Gizmos.DrawWireCube(transform.position + (Vector3)offset, new Vector3(radiusX * 2, radiusY * 2, 0));
    }
}
