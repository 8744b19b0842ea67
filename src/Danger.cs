/*
 * Hazard trigger: any cat entering it restarts at its checkpoint with warmth refilled.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Danger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Cat c = collision.gameObject.GetComponent<Cat>();
        if (c == null)
        {
            return;
        }

        c.Restart();
    }
}
