using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The required collider lets OnCollisionEnter2D fire; the cat must touch this object's collider.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class FallingGround : MonoBehaviour
{
    [SerializeField] private Tilemap visualGround;
    [SerializeField] private Tilemap groundFill;

    [SerializeField] private AnimationCurve shake;
    [SerializeField] private float shakeTime;
    [SerializeField] private float shakeSpeed;
    [SerializeField] private float fadeTime;
    [SerializeField] private float awakeDelay;
    private bool falling;
    void Awake()
    {
        // Only a positive delay starts shaking on its own. Zero or less waits for the cat to touch
        // it.
        if(awakeDelay > 0){
            StartCoroutine(DelayAndPlay());
        }
    }
    private IEnumerator DelayAndPlay(){
        yield return new WaitForSeconds(awakeDelay);
        yield return ShakeMasterRoutine();
    }
    private void OnCollisionEnter2D(Collision2D collision) {
        // Only objects carrying Cat start a shake, and only the first contact: a second routine
        // would pull the ground toward other points, and neither shake would end.
        if(!falling && collision.gameObject.GetComponent<Cat>() != null){
            falling = true;
            StartCoroutine(MasterRoutine());
        }
    }
    private IEnumerator MasterRoutine()
    {
        yield return ShakeMasterRoutine();

        // Both tilemaps fade out, then the ground is removed and whatever stood on it falls.
        float start = Time.time;
        float passed = 0;

        while (passed < fadeTime)
        {
            passed = Time.time - start;

            float alpha = 1 - (passed / fadeTime);
            Color col = visualGround.color;
            visualGround.color = new Color(col.r, col.g, col.b, alpha);
            col = groundFill.color;
            groundFill.color = new Color(col.r, col.g, col.b, alpha);

            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }
    /// <summary>
    /// Moves out to a random point within radius intensity, then back to startPos. Each leg stops
    /// within 0.001 squared distance, about 0.03 units.
    /// </summary>
    private IEnumerator ShakeRoutine(Vector2 startPos, float intensity){
        Vector2 newPos = Random.insideUnitCircle * intensity + startPos;

        while(((Vector2)visualGround.transform.position - newPos).sqrMagnitude > 0.001){
            visualGround.transform.position = Vector2.MoveTowards(visualGround.transform.position, newPos, shakeSpeed * Time.deltaTime);
            yield return null;
        }

        while(((Vector2)visualGround.transform.position - startPos).sqrMagnitude > 0.001){
            visualGround.transform.position = Vector2.MoveTowards(visualGround.transform.position, startPos, shakeSpeed * Time.deltaTime);
            yield return null;
        }
    }
    private IEnumerator ShakeMasterRoutine(){        
        float timer = 0f;
        float start = Time.time;
        // Captured once, so every shake returns to the same rest point instead of drifting.
        Vector2 startPos = visualGround.transform.position;
        while(timer < shakeTime){
            // The curve is sampled on normalised time 0..1. For example, timer 1 with shakeTime 2
            // samples at 0.5.
            float intensity = shake.Evaluate(timer / shakeTime);
            yield return ShakeRoutine(startPos, intensity);
            // A shake too small to move takes no frame, so each turn waits one.
            yield return null;
            timer = Time.time - start;
        }
    }
}
