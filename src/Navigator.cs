/*
 * Static wrappers that pass scene loads to SceneFader and save resets to SaveManager.
 */
using UnityEngine;

public class Navigator : MonoBehaviour
{
    public static void GoToScene(string name)
    {
        SceneFader.Instance.LoadScene(name);
    }

    public static void ResetSave()
    {
        SaveManager.instance.ResetSave();
    }
}
