/*
 * Provides one persistent fader that takes fadeImage to opaque, loads a scene asynchronously, then
 * fades back to clear. Awake keeps the first instance, its image and the image's parent across
 * scene loads, and destroys later copies. LoadScene ignores the scene named in currentScene, which
 * starts as "Menu" and changes as soon as a load starts, not when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneFader : MonoBehaviour
{
    public static SceneFader Instance { get; private set; }

    [SerializeField] private Image fadeImage;
    [SerializeField] private float fadeDuration = 0.5f;

    public static string currentScene = "Menu";

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(fadeImage.gameObject);
            DontDestroyOnLoad(fadeImage.transform.parent.gameObject);   
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public void LoadScene(string sceneName)
    {
        if(sceneName == currentScene){
            return;
        }

        // A fade still running for another scene is dropped, so only this one loads.
        StopAllCoroutines();
        StartCoroutine(FadeAndLoad(sceneName));
        currentScene = sceneName;
    }

    private IEnumerator FadeAndLoad(string sceneName)
    {
        yield return FadeTo(1f);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        while (!asyncLoad.isDone)
        {
            yield return null; // Wait for the scene to load
        }

        yield return FadeTo(0f); // Fade back in
    }

    private IEnumerator FadeTo(float targetAlpha)
    {
        Color color = fadeImage.color;
        float startAlpha = color.a;
        float time = 0f;

        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            // Lerp clamps the fraction, so alpha never passes the target; with 0.5 s duration and
            // 0.2 s frames, a fade from 0 goes 0.4, 0.8, 1.
            float alpha = Mathf.Lerp(startAlpha, targetAlpha, time / fadeDuration);
            color.a = alpha;
            fadeImage.color = color;
            yield return null;
        }

        // Sets the exact target even when fadeDuration is zero or less and the loop never runs.
        color.a = targetAlpha;
        fadeImage.color = color;
    }
}
