/*
 * World-space message marker that fades in as the cat approaches and shows its message in the
 * shared dialog box while the cat is inside its trigger. Leaving hides the dialog and, with
 * destroyOnExit, fades the marker out and destroys it. Markers tied to a checkpoint lower than the
 * cat's are removed at Start. The cat and the dialog are found once in Awake, and the object
 * destroys itself if either is missing.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class DialogTrigger : MonoBehaviour
{
    [SerializeField] private string message = "blank message";
   
    [SerializeField] private float radius = 5;
    [SerializeField] private float inRadius = 1;

    [SerializeField] private bool destroyOnExit = true;
    [SerializeField] private float destroyTime = 0.5f;

    [SerializeField] private int lastCheckpoint = -1;

    private Cat cat;

    private SpriteRenderer sr;

    private DialogController dialog;

    private bool isDestroying;

    int catCounter;

    private void Awake()
    {
        cat = FindAnyObjectByType<Cat>();
        dialog = FindAnyObjectByType<DialogController>();

        if (cat == null || dialog == null)
        {
            Debug.LogError("Can't find cat or DialogController");
            Destroy(gameObject);
            return;
        }

        sr = GetComponent<SpriteRenderer>();
        
        Color col = sr.color;
        col.a = 0;

        sr.color = col;
    }

    private void Start()
    {
        // Example: lastCheckpoint 2 with the cat at checkpoint 3 removes this marker; -1 keeps it
        // regardless.
        if (lastCheckpoint != -1 && lastCheckpoint < cat.CheckpointID)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (isDestroying)
        {
            return;
        }

        // Distance beyond inRadius, clamped at 0; alpha is 1 inside inRadius and falls linearly to
        // 0 at inRadius plus radius. Example: radius 5, inRadius 1 and the cat 3.5 away give len
        // 2.5 and alpha 0.5. Beyond that range alpha is left unchanged.
        float len = ((cat.transform.position - transform.position).magnitude) - inRadius;

        if (len < 0)
        { len = 0; }
        if (len > radius)
        { return; }

        Color col = sr.color;
        col.a = 1 - (len / (radius));
        sr.color = col;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isDestroying)
        {
            return;
        }

        Cat c = collision.gameObject.GetComponent<Cat>();
        if (c == null)
        {
            return;
        }

        catCounter++;

        bool show = dialog.ShowText(message);

        // The cat is slowed only when the dialog accepted the message, not when another message is
        // already showing.
        if (show)
        {
            c.temporalSlowdown();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (isDestroying)
        {
            return;
        }

        Cat c = collision.gameObject.GetComponent<Cat>();
        if (c == null)
        {
            return;
        }

        catCounter--;
        if (catCounter > 0)
        { return; }

        dialog.HideText();

        if (!destroyOnExit)
        {
            return;
        }

        StartCoroutine(DestroyRoutine());
    }
    private System.Collections.IEnumerator DestroyRoutine()
    {
        isDestroying = true;

        float start = Time.time;
        float passed = 0;

        while (passed < destroyTime)
        {
            passed = Time.time - start;

            float t = passed / destroyTime;

            Color col = sr.color;
            col.a = 1 - t;
            sr.color = col;

            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }

    private void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, this.radius);

		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, this.inRadius);
	}
}
