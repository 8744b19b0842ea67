/*
 * Pickup that fades in, then bobs above its spawn point until the cat touches it. Touching refills
 * warmth, tells its spawner it is gone and starts a falling, growing, fading exit that ends in
 * destruction. The presence of a Rigidbody2D acts as the shared flag: it is added on pickup, it
 * ends Levitation and it makes later triggers return early.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class Coffee : MonoBehaviour
{
	public CoffeeSpawner parent;

	[Header("Appearing")]

	[SerializeField] private float appearingTime = 0.25f;
	[SerializeField] private AnimationCurve appearingCurve;

	[Header("Levitation")]

	[SerializeField] private float levitationTime = 0.5f;
	[SerializeField] private float levitationOffset = 0.1f;
	[SerializeField] private AnimationCurve levitationCurve;

	[Header("Destroying")]

	[SerializeField] private float destroyingTime = 0.25f;

	[SerializeField] private float destroyingGravityScale = 2;
	[SerializeField] private float destroyingScale = 1.25f;

	private SpriteRenderer sr;
	private Vector3 initPosition;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		// A body is added only on pickup, so this blocks a second drink while the cup falls.
		if (GetComponent<Rigidbody2D>() != null)
		{
			return;
		}

		Cat c = collision.gameObject.GetComponent<Cat>();
		if (c == null)
		{
			return;
		}

		c.DrinkCoffee();

		parent?.ReportCoffeeTaken();

		StartCoroutine(Destroying());

		gameObject.AddComponent<Rigidbody2D>().gravityScale = destroyingGravityScale;
		// Resets to the top of the bob so the fall starts from a fixed height.
		transform.position = initPosition + new Vector3(0, levitationOffset);
	}

	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		// Starts fully transparent; Appearing raises alpha along appearingCurve.
		sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0);

		initPosition = transform.position;
	}

	private void Start()
	{
		StartCoroutine(Appearing());
	}

	private System.Collections.IEnumerator Appearing()
	{
		float start = Time.time;
		float passed = 0;

		while (passed < appearingTime)
		{
			passed = Time.time - start;

			float t = passed / appearingTime;

			Color prevCol = sr.color;

			sr.color = new Color(prevCol.r, prevCol.g, prevCol.b, appearingCurve.Evaluate(t));

            yield return new WaitForEndOfFrame();
        }

		StartCoroutine(Levitation());
	}

	private System.Collections.IEnumerator Levitation()
	{
		while (GetComponent<Rigidbody2D>() == null)
		{
			// The phase is global time modulo levitationTime, so the curve is read over 0 to
			// levitationTime rather than 0 to 1.
			transform.position = initPosition + new Vector3(0, levitationOffset * levitationCurve.Evaluate(Time.time % levitationTime));

			yield return new WaitForEndOfFrame();
        }
	}

	private System.Collections.IEnumerator Destroying()
	{
		float start = Time.time;
		float passed = 0;

		while (passed < destroyingTime)
		{
			passed = Time.time - start;

			float t = passed / destroyingTime;

            Color prevCol = sr.color;

            sr.color = new Color(prevCol.r, prevCol.g, prevCol.b, 1 - t);

			transform.localScale = Vector3.Lerp(Vector3.one, destroyingScale * Vector3.one, t);

			yield return new WaitForEndOfFrame();
		}

		Destroy(gameObject);
	}
}
