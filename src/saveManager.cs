using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's saves: one XML file of saveData per slot under persistentDataPath, and a small file
/// remembering the current slot. A missing or empty file is an empty slot.
/// </summary>
public static class saveManager
{
    // Hub parts kept for a DLC save; hubSetSpawn reads up to part 5.
    private const int dlcParts = 6;

    // The folder the slot number and data below were read from; another folder is read afresh.
    private static string folder;
    private static int saveNum;
    private static saveData data;

    private static saveData current()
    {
        if (folder != Application.persistentDataPath)
        {
            folder = Application.persistentDataPath;
            saveNum = File.Exists(numFile()) ? int.Parse(File.ReadAllText(numFile())) : 0;
            data = load(saveNum);
        }
        return data;
    }

    private static string numFile()
    {
        return Application.persistentDataPath + "/currentSave";
    }

    private static string saveFile(int n)
    {
        return Application.persistentDataPath + "/save" + n + ".xml";
    }

    private static saveData load(int n)
    {
        if (isSaveEmpty(n))
        {
            return new saveData { level = "Intro_0", DLCParts = new bool[dlcParts] };
        }
        using (FileStream stream = File.OpenRead(saveFile(n)))
        {
            return (saveData)new XmlSerializer(typeof(saveData)).Deserialize(stream);
        }
    }

    public static void saveToXML()
    {
        using (FileStream stream = File.Create(saveFile(getSaveNum())))
        {
            new XmlSerializer(typeof(saveData)).Serialize(stream, current());
        }
    }

    public static string getLevel()
    {
        return current().level;
    }

    public static void setLevel(string level)
    {
        current().level = level;
    }

    public static bool getDLC()
    {
        return current().DLC;
    }

    // Entering or leaving the DLC starts its hub progress afresh.
    public static void setDLC(bool dlc)
    {
        current().DLC = dlc;
        current().DLCParts = new bool[dlcParts];
    }

    public static bool isComplete()
    {
        return current().gameCompleted;
    }

    public static void setComplete()
    {
        current().gameCompleted = true;
    }

    // The DLC keeps part n in DLCParts[n]; the main game has only parts 0 and 1.
    public static bool getHubProgress(int n)
    {
        if (current().DLC)
        {
            return current().DLCParts[n];
        }
        return n == 0 ? current().hubPart1Done : n == 1 && current().hubPart2Done;
    }

    public static void setHubProgress(int n, bool done)
    {
        if (current().DLC)
        {
            current().DLCParts[n] = done;
        }
        else if (n == 0)
        {
            current().hubPart1Done = done;
        }
        else if (n == 1)
        {
            current().hubPart2Done = done;
        }
    }

    public static int getMusicSet()
    {
        return current().musicSet;
    }

    public static void setMusicSet(int set)
    {
        current().musicSet = set;
    }

    public static void setMusicSetPart(int part)
    {
        current().musicSetPart = part;
    }

    public static int getSaveNum()
    {
        current();
        return saveNum;
    }

    public static saveData getSaveData(int n)
    {
        return load(n);
    }

    public static bool isSaveEmpty(int n)
    {
        return !File.Exists(saveFile(n)) || new FileInfo(saveFile(n)).Length == 0;
    }

    public static void deleteSave(int n)
    {
        File.Delete(saveFile(n));
        if (n == getSaveNum())
        {
            data = load(n);
        }
    }

    /// <summary>
    /// Makes slot n current and restarts into it the way the credits are left: everything but
    /// Steamworks is destroyed, the hand level goes back to 1 and scene 0 loads.
    /// </summary>
    public static void changeCurrentSave(int n)
    {
        current();
        saveNum = n;
        File.WriteAllText(numFile(), n.ToString());
        data = load(n);

        GameObject[] objects = Object.FindObjectsOfType<GameObject>();
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].name != "Steamworks")
                Object.Destroy(objects[i]);
        }
        HandMovement.level = 1;
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }
}
