/*
 * Loads sceneName through SceneFader when a collider whose object has a Cat component enters this
 * trigger.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SceneSwitchTrigger : MonoBehaviour
{
    [SerializeField] private string sceneName;

    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.GetComponent<Cat>() == null){
            return;
        }

        SceneFader.Instance.LoadScene(sceneName);
    }
}
