/*
 * Trigger zone that becomes the cat's checkpoint on entry, keeps the cat warming while any of its
 * colliders stay inside, and asks every coffee spawner to restock on each entry.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Checkpoint : MonoBehaviour
{
    [SerializeField] private int id;
    public int ID { get { return id; } }

    int catCounter;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Cat c = collision.gameObject.GetComponent<Cat>();
        if (c == null)
        {
            return;
        }

        // Counts overlapping cat colliders so warming stops only when the last one leaves.
        catCounter++;

        // Setting the same ID again causes no save.
        c.CheckpointID = ID;
        c.isWarming = true;

        CoffeeSpawner[] spawners = FindObjectsByType<CoffeeSpawner>(FindObjectsSortMode.None);
        foreach (CoffeeSpawner spawner in spawners)
        {
            // Spawners whose coffee has not been taken ignore the request.
            spawner.RequestSpawnCoffee();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        Cat c = collision.gameObject.GetComponent<Cat>();
        if (c == null)
        {
            return;
        }

        catCounter--;
        if (catCounter > 0)
        { return; }

        c.isWarming = false;
    }
}
