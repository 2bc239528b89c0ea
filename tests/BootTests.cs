/*
 * Boot and the title screen are checked against the save system. Each test writes state through
 * saveManager, loads scene 0 (usually with the shared boot helper) and advances the clock with
 * EngineHost. It then asserts on the active scene, the title menu's label and buttons, the music
 * and the slot data read back with getSaveData. The helpers at the top look objects up by name on
 * every read, so after a reload they see the new scene's objects. Tests that switch slots or
 * restart call saveToXML first, because the later checks read that slot back from disk.
 */
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
    /// <summary>
    /// Both menus carry the same PauseMenu component; the only difference is the name of the object
    /// that holds it.
    /// </summary>
    static PauseMenu title => GameObject.Find("TitleMenu").GetComponent<PauseMenu>();
    static PauseMenu menu => GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
    static string label => GameObject.Find("ContinueText").GetComponent<Text>().text;
    /// <summary>
    /// Reads a GameObject field of the title menu by name and reports activeSelf, which is the
    /// object's own flag and ignores its parents.
    /// </summary>
    static bool shown(string button) => ((GameObject)Scenes.get(title, button)).activeSelf;
    static string text(PauseMenu m, string field) => ((Text)Scenes.get(m, field)).text;
    static bool loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
    /// <summary>
    /// Index of the audio source that MusicManager is playing from; a freshly reset slot expects 0.
    /// </summary>
    static int music => find<MusicManager>("MusicManager").currentSource;
    /// <summary>
    /// GameObject.Find returns only active objects, so this reads false both when DLCImage is
    /// missing and when it is hidden.
    /// </summary>
    static bool dlcImage => GameObject.Find("DLCImage") != null;

    // Saves a level the example lacks, built like the intro level.
    static void save(string level)
    {
        // Intro_0 is left alone; any other name is registered with the intro's scene builder, so
        // loading that level has a scene to build.
        if (level != "Intro_0") EngineHost.RegisterScene(level, Scenes.Intro_0);
        saveManager.setLevel(level);
    }

    // A new run of the game on the same save folder, named by another path so nothing read before carries over.
    static void restart()
    {
        // The folder path is captured before Reset so that the same directory can be handed back
        // afterwards.
        string folder = Application.persistentDataPath;
        EngineHost.Reset();
        // Appending "/." still resolves to the same directory on disk, so the save files written
        // before the restart are found again.
        Application.persistentDataPath = folder + "/.";
        // Scenes are registered again after the reset, in the same order the base constructor
        // uses.
        Scenes.registerAll();
    }

    /// <summary>
    /// Loads scene 0 directly instead of calling boot(), so the fade can be sampled after one
    /// second rather than three.
    /// </summary>
    [Fact]
    public void boot_loads_saved_level_and_fades_in()
    {
        save("Lab_1");
        SceneManager.LoadScene(0);
        EngineHost.StepSeconds(1);
        Assert.Equal("Lab_1", SceneManager.GetActiveScene().name);
        Assert.True(loaded("GlobalAssets"));
        Assert.True(GameObject.Find("Startup") == null);
        Assert.True(player.controlDisabled);
        CanvasGroup fade = GameObject.Find("BlackFade").GetComponent<CanvasGroup>();
        // Midway through the fade, alpha is roughly half. After 1.1 more seconds (2.1 in all) it
        // must be exactly 0.
        Assert.InRange(fade.alpha, 0.4f, 0.6f);
        EngineHost.StepSeconds(1.1f);
        Assert.Equal(0, fade.alpha);
    }

    /// <summary>
    /// The cases map Lab_Final to part 1, EndZ to part 2 and Lab_2 to part 0. saveToXML is needed
    /// because getSaveData reads the slot back from its file.
    /// </summary>
    [Theory]
    [InlineData("Lab_Final", 1)]
    [InlineData("EndZ", 2)]
    [InlineData("Lab_2", 0)]
    public void boot_sets_music_part_of_final_levels(string level, int part)
    {
        save(level);
        boot();
        saveManager.saveToXML();
        Assert.Equal(part, saveManager.getSaveData(0).musicSetPart);
    }

    [Fact]
    public void title_offers_new_game_on_empty_slot()
    {
        boot();
        Assert.Equal("New Game", label);
        Assert.True(shown("button_newgame"));
        Assert.False(shown("button_resumegame"));
        Assert.False(dlcImage);
    }

    /// <summary>
    /// With the game complete, Intro_0 reads "New Game+" and Lab_1 reads "Continue (NG+)". Without
    /// completion, Lab_1 reads "Continue". With the DLC on, hub part 0 decides the label: unset
    /// gives "New Game", set gives "Continue".
    /// </summary>
    [Theory]
    [InlineData("Intro_0", false, true, false, "New Game+")]
    [InlineData("Lab_1", false, true, false, "Continue (NG+)")]
    [InlineData("Lab_1", false, false, false, "Continue")]
    [InlineData("DLC_hub", true, true, false, "New Game")]
    [InlineData("DLC_hub", true, true, true, "Continue")]
    public void title_label_follows_save(string level, bool dlc, bool complete, bool hub, string expected)
    {
        if (dlc) saveManager.setDLC(true);
        if (complete) saveManager.setComplete();
        // This call comes after setDLC, so in the DLC cases the flag lands in the DLC's own parts
        // rather than the main game's.
        saveManager.setHubProgress(0, hub);
        save(level);
        boot();
        Assert.Equal(expected, label);
        // Whatever the label says, resume shows for every level except Intro_0, and new game shows
        // only on Intro_0.
        Assert.Equal(level != "Intro_0", shown("button_resumegame"));
        Assert.Equal(level == "Intro_0", shown("button_newgame"));
        Assert.Equal(dlc, dlcImage);
    }

    /// <summary>
    /// startGame fades the main menu over about two seconds. Midway the player still has time; once
    /// Startup has unloaded, time and control are both off and the body is kinematic while the
    /// intro plays.
    /// </summary>
    [Fact]
    public void start_game_fades_title_and_plays_intro()
    {
        boot();
        GameObject main = GameObject.Find("MainMenu");
        main.GetComponent<MainMenuController>().startGame();
        EngineHost.StepSeconds(1);
        Assert.InRange(main.GetComponent<CanvasGroup>().alpha, 0.4f, 0.6f);
        Assert.False(player.timeDisabled);
        EngineHost.StepSeconds(1.1f);
        Assert.False(loaded("Startup"));
        Assert.True(player.timeDisabled && player.controlDisabled);
        Assert.True(player.GetComponent<Rigidbody2D>().isKinematic);
    }

    // Away from the intro level both ways of starting give control back at the spawn point; on it, resume plays the intro.
    [Theory]
    [InlineData(false, "Lab_1")]
    [InlineData(true, "Lab_1")]
    [InlineData(true, "Intro_0")]
    public void title_start_by_saved_level(bool resume, string level)
    {
        save(level);
        boot();
        // The player is moved away from its spawn point first, so the final position check proves
        // it was put back.
        player.transform.position = new Vector3(5, 60, 0);
        if (resume) title.resume();
        else GameObject.Find("MainMenu").GetComponent<MainMenuController>().startGame();
        EngineHost.StepSeconds(4);
        Assert.False(loaded("Startup"));
        bool intro = level == "Intro_0";
        Assert.Equal(intro, player.controlDisabled);
        Assert.Equal(intro, player.timeDisabled);
        // (-7.4, 77.92) is the respawn point of the intro-built levels, and it recurs throughout
        // LevelTests.
        if (!intro) Assert.Equal(new Vector3(-7.4f, 77.92f, 0), player.transform.position);
    }

    [Fact]
    public void save_slots_kept_across_restart()
    {
        // Slot 0 is written with Lab_2, music set 2 and hub part 1. The test then switches to slot
        // 1, which has never been written.
        save("Lab_2");
        saveManager.setMusicSet(2);
        saveManager.setHubProgress(1, true);
        saveManager.saveToXML();
        boot();
        GameObject steam = new GameObject("Steamworks");
        Object.DontDestroyOnLoad(steam);
        HandMovement.level = 3;
        saveManager.changeCurrentSave(1);
        // changeCurrentSave resets HandMovement.level from 3 to 1 at once, before any frame is
        // stepped.
        Assert.Equal(1, HandMovement.level);
        EngineHost.StepSeconds(3);
        Assert.Equal("Intro_0", SceneManager.GetActiveScene().name);
        Assert.Equal("New Game", label);
        Assert.Equal(0, music);
        // A destroyed Unity object compares equal to null, so this check shows that the
        // DontDestroyOnLoad object survived the reload into slot 1.
        Assert.True(steam != null);
        saveManager.setDLC(true);
        saveManager.setHubProgress(3, true);
        saveManager.setLevel("DLC_2");
        saveManager.saveToXML();

        // After the restart, the current slot number and slot 1's DLC progress come back from
        // disk. Slot 0 still holds what was first written: part index 1 shows up as hubPart2Done,
        // not hubPart1Done.
        restart();
        Assert.Equal(1, saveManager.getSaveNum());
        Assert.Equal("DLC_2", saveManager.getLevel());
        Assert.True(saveManager.getDLC() && saveManager.getHubProgress(3));
        saveData s = saveManager.getSaveData(0);
        Assert.Equal(("Lab_2", 2, false, true, false), (s.level, s.musicSet, s.hubPart1Done, s.hubPart2Done, s.DLC));
    }

    // An empty slot reads as the intro with no progress; deleting the current slot empties what is in play too.
    [Fact]
    public void empty_slot_has_no_progress()
    {
        // Slot 2 is never written, so it reads as empty and takes the defaults checked in the next
        // two lines.
        Assert.True(saveManager.isSaveEmpty(2));
        saveData e = saveManager.getSaveData(2);
        Assert.Equal(("Intro_0", 0, false, false, false), (e.level, e.musicSet, e.DLC, e.hubPart1Done, e.gameCompleted));
        save("Lab_3");
        saveManager.setHubProgress(0, true);
        saveManager.saveToXML();
        Assert.False(saveManager.isSaveEmpty(0));
        // Deleting the slot in play also resets the in-memory level and hub progress, not just the
        // file.
        saveManager.deleteSave(0);
        Assert.True(saveManager.isSaveEmpty(0));
        Assert.Equal("Intro_0", saveManager.getLevel());
        Assert.False(saveManager.getHubProgress(0));
        // An empty file is an empty slot too.
        saveManager.saveToXML();
        // Every .xml file in the save folder is blanked, including the one saveToXML just wrote.
        foreach (string f in Directory.GetFiles(Application.persistentDataPath, "*.xml")) File.WriteAllText(f, "");
        Assert.True(saveManager.isSaveEmpty(0));
        Assert.Equal("Intro_0", saveManager.getSaveData(0).level);
    }

    // The DLC keeps its own parts (up to 5); the main game's parts 0 and 1 stay as they were.
    [Fact]
    public void dlc_progress_kept_apart()
    {
        // Part 0 is set while the DLC is off, so it belongs to the main game; once the DLC is
        // switched on, the DLC's part 0 reads false.
        saveManager.setHubProgress(0, true);
        saveManager.setDLC(true);
        Assert.False(saveManager.getHubProgress(0));
        saveManager.setHubProgress(1, true);
        saveManager.setHubProgress(5, true);
        saveManager.saveToXML();
        saveData s = saveManager.getSaveData(0);
        // Main part 0 is stored in hubPart1Done. Parts 1 and 5, set with the DLC on, go into
        // DLCParts by index, so hubPart2Done stays false.
        Assert.True(s.hubPart1Done && !s.hubPart2Done && s.DLCParts[1] && s.DLCParts[5]);
        saveManager.setDLC(false);
        Assert.True(saveManager.getHubProgress(0));
        Assert.False(saveManager.getHubProgress(1));
        saveManager.setDLC(true);
        Assert.False(saveManager.getHubProgress(5));
    }

    [Fact]
    public void save_menu_labels_and_clears_slots()
    {
        // Slot 1 is written as a DLC slot, and then slot 0 becomes current again with Lab_1 and
        // music set 2.
        saveManager.changeCurrentSave(1);
        saveManager.setDLC(true);
        saveManager.saveToXML();
        saveManager.changeCurrentSave(0);
        save("Lab_1");
        saveManager.setMusicSet(2);
        saveManager.saveToXML();
        EngineHost.StepSeconds(3);
        PauseMenu m = title;
        // In the slot list the current slot carries "(Current)", while the detail text for the
        // selected slot says "(Current Slot)".
        Assert.Equal("Slot 1 (Current)", ((Text[])Scenes.get(m, "saveTexts"))[0].text);
        string[] labels(int slot)
        {
            // Selecting a slot refreshes the three detail texts that are read back: the slot name,
            // its info and its action button.
            m.setSelectedSave(slot);
            return new[] { text(m, "saveMenuText"), text(m, "saveMenuInfoText"), text(m, "saveLoadText") };
        }
        Assert.Equal(new[] { "Slot 1 (Current Slot)", "Main game", "Load" }, labels(0));
        // A slot written with the DLC on reads "Multiplied". An unwritten slot reads "Empty" and
        // offers "New Game" instead of "Load".
        Assert.Equal(new[] { "Slot 2", "Multiplied", "Load" }, labels(1));
        Assert.Equal(new[] { "Slot 3", "Empty", "New Game" }, labels(2));

        // Slot 1 is selected again, so that clearSaveData acts on it rather than on slot 2, which
        // was selected last.
        labels(1);
        m.clearSaveData();
        Assert.True(saveManager.isSaveEmpty(1));
        Assert.Equal(new[] { "Slot 2", "Empty", "New Game" }, new[] { text(m, "saveMenuText"), text(m, "saveMenuInfoText"), text(m, "saveLoadText") });
        // Clearing a slot other than the current one leaves the title label unchanged.
        Assert.Equal("Continue", label);

        labels(0);
        // Clearing the current slot reloads into an empty game: after three seconds the label
        // reads "New Game" and the music is back on source 0.
        m.clearSaveData();
        EngineHost.StepSeconds(3);
        Assert.Equal("New Game", label);
        Assert.Equal(0, music);
        Assert.True(saveManager.isSaveEmpty(0));
    }

    // Load on another slot from the paused game unpauses and restarts into that slot.
    [Fact]
    public void change_save_restarts_into_slot()
    {
        saveManager.changeCurrentSave(1);
        saveManager.setDLC(true);
        save("DLC_hub");
        saveManager.setHubProgress(0, true);
        saveManager.saveToXML();
        saveManager.changeCurrentSave(0);
        save("Lab_1");
        EngineHost.StepSeconds(3);
        // The test resumes from the title and waits two seconds, so play has begun before the
        // pause input is sent.
        title.resume();
        EngineHost.StepSeconds(2);
        menu.inputPause(new InputAction.CallbackContext(InputActionPhase.Started, 1));
        Assert.Equal(0, Time.timeScale);
        menu.setSelectedSave(1);
        // changeSave has to bring timeScale back to 1 as well as reload into slot 1's level,
        // DLC_hub.
        menu.changeSave();
        EngineHost.StepSeconds(3);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, saveManager.getSaveNum());
        Assert.Equal("DLC_hub", SceneManager.GetActiveScene().name);
        Assert.Equal("Continue", label);
        Assert.True(dlcImage);
    }

    [Fact]
    public void start_dlc_restarts_into_dlc_hub()
    {
        save("Lab_1");
        saveManager.setMusicSet(2);
        // DLC_hub is registered here because save() only registers the level it is given.
        EngineHost.RegisterScene("DLC_hub", Scenes.Intro_0);
        boot();
        // startDLC switches the DLC on and rewrites slot 0 to DLC_hub with music set 0, even
        // though Lab_1 and set 2 were in memory.
        title.startDLC();
        EngineHost.StepSeconds(3);
        Assert.Equal("DLC_hub", SceneManager.GetActiveScene().name);
        Assert.Equal("New Game", label);
        Assert.True(dlcImage);
        saveData s = saveManager.getSaveData(0);
        Assert.True(s.DLC);
        Assert.Equal(("DLC_hub", 0), (s.level, s.musicSet));
    }
}
