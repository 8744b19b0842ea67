using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Checkpoint : MonoBehaviour
{
    [SerializeField] private int id;
    public int ID { get { return id; } }

    /// <summary>
    /// Entering saves, starts warming and refills any spawner whose coffee was taken.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Cat c = collision.gameObject.GetComponent<Cat>();
        if (c == null)
        {
            return;
        }

        c.CheckpointID = ID;
        c.isWarming = true;

        CoffeeSpawner[] spawners = FindObjectsByType<CoffeeSpawner>(FindObjectsSortMode.None);
        foreach (CoffeeSpawner spawner in spawners)
        {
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

        c.isWarming = false;
    }
}
