/*
 * Keeps one SaveManager and a small SaveData record, stored in a file under the persistent data
 * path as Base64-encoded UTF-8 JSON. Awake sets the path and loads, so Save, GetCheckpoint and
 * SaveOnCheckpoint depend on Awake having run first.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;

public class SaveManager : MonoBehaviour
{
    public static SaveManager instance { get; private set; }

    private string savePath;
    private SaveData data;
    void Awake()
    {
        // A later copy destroys its own object and returns before loading, so the first instance's
        // data stays in place.
        if(instance != null && instance != this){
            Destroy(gameObject);
            return;
        }
        
        instance = this;
        savePath = Path.Combine(Application.persistentDataPath, "savecat.json");
        Load();
    }

    public void Save()
    {
        string json = JsonUtility.ToJson(data);
        string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        File.WriteAllText(savePath, base64);
        Debug.Log("Game Saved!");
    }

    public void Load()
    {
        if (File.Exists(savePath))
        {
            string base64 = File.ReadAllText(savePath);
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            data = JsonUtility.FromJson<SaveData>(json);
        }
        else
        {
            // With no file, play starts from checkpoint 0.
            data = new SaveData();
        }
    }

    public void ResetSave()
    {
        File.Delete(savePath);
        // Replaces the record in memory as well, so GetCheckpoint returns 0 without reloading.
        data = new SaveData(); 
    }


    public void SaveOnCheckpoint(int id){
        data.checkpointID = id;
        Save();
    }

    public int GetCheckpoint(){
        return data.checkpointID;
    }

    
}

[Serializable]
class SaveData
{
    public int checkpointID = 0;
}
