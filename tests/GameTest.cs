using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a new engine with the example's scenes registered and a fresh save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string saves = Path.Combine(Path.GetTempPath(), "saves-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.Reset();
        Directory.CreateDirectory(saves);
        Application.persistentDataPath = saves;
        HandMovement.level = 1;
        Scenes.registerAll();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.Delete(saves, true);
    }

    /// <summary>Loads scene 0 and plays the boot up to the title menu.</summary>
    protected static void boot()
    {
        SceneManager.LoadScene(0);
        EngineHost.StepSeconds(3);
    }

    /// <summary>Boots, starts play from the title menu and plays the intro until control is back.</summary>
    protected static PlayerMovement play()
    {
        boot();
        GameObject.Find("TitleMenu").GetComponent<PauseMenu>().resume();
        EngineHost.StepSeconds(9);
        return player;
    }

    protected static T find<T>(string tag) where T : Component
    {
        return GameObject.FindGameObjectWithTag(tag).GetComponent<T>();
    }

    protected static PlayerMovement player => find<PlayerMovement>("Player");
}
