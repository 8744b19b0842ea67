/*
 * Keeps one untaken coffee at its position: it spawns one at Start, and after that coffee reports
 * being taken, the next request spawns another.
 */
using UnityEngine;

public class CoffeeSpawner : MonoBehaviour
{
    [SerializeField] private Coffee coffeePrefab;

    private bool coffeeMade;

    private void Start()
    {
        SpawnCoffee();
    }

    private void SpawnCoffee()
    {
        // The new coffee gets this spawner as parent so it can report back when taken.
        Instantiate(coffeePrefab, transform.position, Quaternion.identity).parent = this;
        coffeeMade = true;
    }

    public void ReportCoffeeTaken()
    {
        coffeeMade = false;
    }

    public void RequestSpawnCoffee()
    {
        if (!coffeeMade)
        { SpawnCoffee(); }
    }

    private void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.chocolate;
        Gizmos.DrawWireCube(transform.position, coffeePrefab.GetComponent<BoxCollider2D>().size);
	}
}
