/*
 * Main runs straight through: it sets up a throwaway save folder, boots the registered scenes,
 * reads the game's own objects and then removes the folder. The shown helper reads a menu's
 * private button field through Scenes.get.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Plays Unity's part: registers the scenes in build order, loads scene 0, plays the boot up to the
// title menu and prints what the game's own objects show.
public static class Program
{
    public static int Main()
    {
        // A fresh folder per run means no earlier save is found. saveManager rereads its slot
        // number and data whenever persistentDataPath differs from the folder it last read, so
        // this must be set before anything calls saveManager.
        string saves = Path.Combine(Path.GetTempPath(), "saves-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saves);
        Application.persistentDataPath = saves;

        // Registration order gives build indices, so Startup becomes scene 0, which the next call
        // loads.
        Scenes.registerAll();
        SceneManager.LoadScene(0);
        // The black fade takes 2 s once the level and GlobalAssets are in.
        EngineHost.StepSeconds(3);

        string loaded = "";
        foreach (string name in new[] { "Startup", "GlobalAssets", "Loading", "Intro_0" })
            if (SceneManager.GetSceneByName(name).isLoaded) loaded += (loaded == "" ? "" : ", ") + name;
        PauseMenu title = GameObject.Find("TitleMenu").GetComponent<PauseMenu>();
        PlayerMovement player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();

        Console.WriteLine("Scenes loaded:   " + loaded);
        Console.WriteLine("Active scene:    " + SceneManager.GetActiveScene().name);
        // getSaveNum counts from 0, so with no currentSave file this prints slot 1. An empty slot
        // reports level Intro_0.
        Console.WriteLine("Save slot:       " + (saveManager.getSaveNum() + 1) + ", level " + saveManager.getLevel());
        Console.WriteLine("Startup object:  " + (GameObject.Find("Startup") == null ? "gone" : "still there"));
        Console.WriteLine("Black fade:      alpha " + GameObject.Find("BlackFade").GetComponent<CanvasGroup>().alpha);
        Console.WriteLine("Title label:     " + GameObject.Find("ContinueText").GetComponent<Text>().text);
        Console.WriteLine("Title buttons:   new game " + shown(title, "button_newgame") + ", resume " + shown(title, "button_resumegame")
            + ", DLC image " + (GameObject.Find("DLCImage") == null ? "removed" : "shown"));
        Console.WriteLine("Player control:  " + (player.controlDisabled ? "off" : "on"));

        Directory.Delete(saves, true);
        return 0;
    }

    static string shown(PauseMenu menu, string field)
    {
        // PauseMenu keeps its buttons in private fields. Scenes.get reads them by reflection and
        // throws MissingFieldException for an unknown name.
        return ((GameObject)Scenes.get(menu, field)).activeSelf ? "shown" : "hidden";
    }
}
