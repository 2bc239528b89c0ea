/*
 * Integration tests for the story scripts: the intro, tutorials, both endings, the boss, camera
 * scrollers, music and ambient objects. Each test boots the game, builds any extra objects with
 * Scenes.obj and sets private fields through Scenes.set. It then advances the engine by frames or
 * seconds and checks the resulting state. Scenes a test needs later, such as End_1 or Credits, are
 * registered with EngineHost before boot so that later loads can find them. The helpers reach
 * scripts directly: touch sends trigger messages without a physics contact, and walk teleports the
 * player and runs one frame.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class StoryTests : GameTest
{
    /// <summary>
    /// Calls OnTriggerEnter2D on every script of target with other's Collider2D, so trigger logic
    /// runs without a real overlap; other must carry a Collider2D.
    /// </summary>
    static void touch(GameObject target, Component other) => target.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());

    /// <summary>
    /// Places the player at height 80 and runs one frame, so scripts that read the player's
    /// position each frame see the new x before the test asserts.
    /// </summary>
    static void walk(float x)
    {
        player.transform.position = new Vector3(x, 80, 0);
        EngineHost.Step();
    }

    static Camera cam1 => GameObject.FindGameObjectsWithTag("Cameras")[0].GetComponent<Camera>();

    /// <summary>
    /// One volume per AudioSource in GetComponents order, so the array's indices are the source
    /// indices the music tests compare.
    /// </summary>
    static float[] volumes(Component c) => c.GetComponents<AudioSource>().Select(a => a.volume).ToArray();

    // The credits scene; its music plays from the load, as on awake.
    static void credits()
    {
        GameObject c = Scenes.obj("Credits");
        Scenes.obj("Line", c).AddComponent<Text>();
        AudioSource a = c.AddComponent<AudioSource>();
        // 60 * 44100 samples at 44100 Hz is a 60 s clip. Its length is what the credits test waits
        // out before it expects the return to the title.
        a.clip = AudioClip.Create("Credits", 60 * 44100, 1, 44100, false);
        a.Play();
        Scenes.set(c.AddComponent<Credits>(), "logo", Scenes.obj("Logo", c).AddComponent<Image>());
    }

    [Fact]
    public void intro_cutscene_frees_player_and_next_load_lifts_them_once_then_camera_pans()
    {
        boot();
        GameObject.Find("MainMenu").GetComponent<MainMenuController>().startGame();
        // Midway through the intro after 6.6 s: the camera is zoomed to size 2, the rift's
        // dissolve is between 2.2 and 2.8 and every tutorial text is fully shown.
        EngineHost.StepSeconds(6.6f);
        Material rift = GameObject.Find("Rift").GetComponent<Renderer>().material;
        Assert.Equal(2, cam1.orthographicSize, 3);
        Assert.InRange(rift.GetFloat("_Dissolve"), 2.2f, 2.8f);
        Assert.All(GameObject.FindGameObjectsWithTag("Tutorial"), t => Assert.Equal(1, t.GetComponent<TextMeshPro>().alpha));
        // Four seconds later the dissolve is 0 and the player has movement back, but time control
        // stays off.
        EngineHost.StepSeconds(4);
        Assert.Equal(0, rift.GetFloat("_Dissolve"));
        PlayerMovement pm = player;
        Assert.False(pm.controlDisabled);
        Assert.True(pm.timeDisabled);
        Assert.Equal(new Vector3(-7.4f, 77.92f, 0), pm.transform.position);
        // Two additive loads of Loading. The first lifts the player from y 77.92 to 117.92 and
        // returns time control. The second finds y unchanged, which shows the lift happens only
        // once.
        for (int i = 0; i < 2; i++)
        {
            SceneManager.LoadScene("Loading", LoadSceneMode.Additive);
            EngineHost.Step(2);
            Assert.Equal(117.92f, pm.transform.position.y, 3);
        }
        Assert.False(pm.timeDisabled);

        // cameraPan holds time for 4 real seconds.
        Transform cam = cam1.transform;
        cam.gameObject.AddComponent<cameraPan>();
        // With timeScale at 0 game time stands still. The pan still reaching y 180 and returning
        // time control after 4.1 s shows it counts unscaled time.
        Time.timeScale = 0;
        EngineHost.Step(2);
        Assert.True(pm.timeDisabled);
        EngineHost.StepSeconds(4.1f);
        Assert.Equal(180, cam.position.y, 3);
        Assert.False(pm.timeDisabled);
    }

    [Fact]
    public void tutorial_texts_name_scheme_bindings_and_prompts_wait_for_the_player()
    {
        boot();
        GameObject g = GameObject.Find("TutorialMove");
        TextMeshPro text = g.GetComponent<TextMeshPro>();
        // The keyboard scheme names both walk bindings. After the scheme changes, the text only
        // changes once Loading is loaded, so the text is rebuilt on scene load.
        Assert.Equal("Press A and D to walk", text.text);
        PlayerInput input = player.GetComponent<PlayerInput>();
        input.currentControlScheme = "Controller";
        SceneManager.LoadScene("Loading", LoadSceneMode.Additive);
        EngineHost.Step(2);
        Assert.Equal("Press Left Stick to walk", text.text);
        input.currentControlScheme = "Keyboard";
        // Limiting maxNum to 1 keeps only the first binding, so "A and D" becomes "A".
        Scenes.set(g.GetComponent<TutorialText>(), "maxNum", 1);
        g.GetComponent<TutorialText>().show();
        Assert.Equal("Press A to walk", text.text);

        // The prompt starts fully transparent. showWalkTut fades it in within 3 s, and once the
        // player's body moves it fades out within 2.2 s.
        SpriteRenderer r = Scenes.obj("Prompt").AddComponent<SpriteRenderer>();
        r.color = new Color(1, 1, 1, 0);
        TutorialUI ui = r.gameObject.AddComponent<TutorialUI>();
        EngineHost.Step();
        ui.showWalkTut();
        EngineHost.StepSeconds(3);
        Assert.Equal(1, r.color.a);
        player.GetComponent<Rigidbody2D>().velocity = Vector2.right;
        EngineHost.StepSeconds(2.2f);
        Assert.Equal(0, r.color.a);

        // showChangeTut waits before showing: the prompt is still hidden at 1.5 s and shown by 4.5
        // s. Input on the HorizontalTime axis then hides it within 2.2 s.
        ui.showChangeTut();
        EngineHost.StepSeconds(1.5f);
        Assert.Equal(0, r.color.a);
        EngineHost.StepSeconds(3);
        Assert.Equal(1, r.color.a);
        EngineHost.SetAxis("HorizontalTime", 1);
        EngineHost.StepSeconds(2.2f);
        Assert.Equal(0, r.color.a);
    }

    [Fact]
    public void end_lab_saves_end_1_and_its_zoom_out_leads_to_credits()
    {
        // The scene builder writes into volume, so the test can read the Volume that End_1 created
        // once that scene has loaded.
        UnityEngine.Rendering.Volume volume = null;
        Material mat = new Material(Shader.Find("End"));
        EngineHost.RegisterScene("End_1", () =>
        {
            Scenes.Intro_0();
            Camera c = Scenes.obj("EndCam").AddComponent<Camera>();
            endCameraZoomOut z = c.gameObject.AddComponent<endCameraZoomOut>();
            Scenes.set(z, "mat", mat);
            Scenes.set(z, "sr", new GameObject().AddComponent<SpriteRenderer>());
            Scenes.set(z, "sr2", new GameObject().AddComponent<SpriteRenderer>());
            Scenes.set(z, "volume", volume = c.gameObject.AddComponent<UnityEngine.Rendering.Volume>());
        });
        EngineHost.RegisterScene("Credits", credits);
        boot();
        GameObject lab = Scenes.obj("EndLab");
        SpriteRenderer fade = Scenes.obj("Fade", lab).AddComponent<SpriteRenderer>();
        // Part1 to Part6 are children of the lab and Fade sits under it; a missing child could
        // break the lab's sequence.
        for (int i = 1; i < 7; i++) Scenes.obj("Part" + i, lab);
        Scenes.set(lab.AddComponent<EndLab>(), "machineSound", lab.AddComponent<AudioSource>());
        EngineHost.Step();
        // Touching the lab with the player saves End_1 as the level of save slot 0 within a
        // second.
        touch(lab, player);
        EngineHost.StepSeconds(1);
        Assert.Equal("End_1", saveManager.getSaveData(0).level);

        EngineHost.StepSeconds(22);
        Assert.Equal(0, fade.color.a);
        // Unity's overloaded null check is true for a destroyed object, so this shows the lab was
        // destroyed and End_1 loaded.
        Assert.True(lab == null);
        Assert.Equal(64.2f, GameObject.Find("EndCam").GetComponent<Camera>().orthographicSize, 2);
        Assert.Same(mat, GameObject.FindGameObjectWithTag("1").GetComponent<MeshRenderer>().sharedMaterial);
        // The End_1 volume starts at weight 0, reaches 0.8 to 1 over the next 7.5 s, and Credits
        // becomes the active scene 6 s after that.
        Assert.Equal(0, volume.weight);
        EngineHost.StepSeconds(7.5f);
        Assert.InRange(volume.weight, 0.8f, 1);
        EngineHost.StepSeconds(6);
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void end_players_follow_then_end_trigger_pans_to_credits_that_save_and_return_to_title()
    {
        EngineHost.RegisterScene("Credits", credits);
        boot();
        // The pile has a Rigidbody2D, a disabled spring joint and a target joint. Lead is the
        // endPlayers marked isFirst; Body is a second, unmarked one.
        GameObject pile = Scenes.obj("Pile"), body = Scenes.obj("Body", pile);
        pile.AddComponent<Rigidbody2D>();
        SpringJoint2D sj = pile.AddComponent<SpringJoint2D>();
        sj.enabled = false;
        TargetJoint2D tj = pile.AddComponent<TargetJoint2D>();
        Scenes.set(Scenes.obj("Lead", pile).AddComponent<endPlayers>(), "isFirst", true);
        body.AddComponent<endPlayers>();
        walk(3);
        EngineHost.Step(2);
        // Two frames after the player walks to (3, 80), the target joint aims at that same point.
        Assert.Equal(new Vector2(3, 80), tj.target);
        touch(body, player);
        Assert.True(sj.enabled);
        // Once an object named pile_end has touched the body, the spring stays off even after the
        // player touches it again.
        touch(body, Scenes.obj("pile_end").AddComponent<BoxCollider2D>());
        touch(body, player);
        Assert.False(sj.enabled);

        Transform cam = cam1.transform;
        GameObject scroller = Scenes.obj("Scroller"), end = Scenes.obj("End");
        Scenes.set(end.AddComponent<end_trigger>(), "cam", cam);
        Scenes.set(end.GetComponent<end_trigger>(), "camScroller", scroller);
        EngineHost.Step();
        // The end trigger switches music to source 3, destroys the scroller and turns scrolling
        // off. Over 14.5 s the camera pans to x 290 to 300 while the music fades below 0.1. Then
        // the hand level resets to 1, Credits loads and the completed game is saved.
        touch(end, player);
        EngineHost.Step();
        MusicManager mm = find<MusicManager>("MusicManager");
        Assert.Equal(3, mm.currentSource);
        Assert.True(scroller == null);
        Assert.True(find<levelData>("LevelData").disableScroll);
        EngineHost.StepSeconds(14.5f);
        Assert.InRange(cam.position.x, 290, 300);
        Assert.InRange(volumes(mm).Max(), 0, 0.1f);
        EngineHost.StepSeconds(0.6f);
        Assert.Equal(1, HandMovement.level);
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        Assert.True(saveManager.getSaveData(0).gameCompleted);

        Text line = GameObject.Find("Line").GetComponent<Text>();
        EngineHost.StepSeconds(3.5f);
        for (int i = 1; i < 7; i++)
        {
            EngineHost.StepSeconds(7);
            Assert.Equal(textManager.getCreditsLine(i), line.text);
        }
        // Back to the title once the 60 s music has ended.
        EngineHost.StepSeconds(10);
        // Credits still exist after 3.5 + 6 × 7 + 10 = 55.5 s, before the 60 s clip ends. Five
        // seconds later the main menu is loaded.
        Assert.NotNull(GameObject.Find("Credits"));
        EngineHost.StepSeconds(5);
        Assert.NotNull(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void boss_checkpoints_move_respawn_then_lock_scroll_and_zoom_out()
    {
        boot();
        PlayerMovement pm = player;
        Camera cam = cam1;
        GameObject g = Scenes.obj("Boss");
        g.AddComponent<AudioSource>();
        g.AddComponent<AudioSource>();
        // The boss object carries two AudioSources before checkpoints is added, for the script to
        // use.
        checkpoints c = g.AddComponent<checkpoints>();
        Scenes.set(c, "cam", cam);
        Scenes.set(c, "threshold", 20f);
        Scenes.set(c, "threshold2", 30f);
        // Checkpoints at x 5 and 10.
        Array cps = Array.CreateInstance(Scenes.get(c, "cps").GetType().GetElementType(), 2);
        for (int i = 0; i < 2; i++)
        {
            object cp = cps.GetValue(i);
            Scenes.set(cp, "xPos", 5f + 5 * i);
            Scenes.set(cp, "newSpawnPos", new Vector2(5 + 5 * i, 80));
            cps.SetValue(cp, i);
        }
        Scenes.set(c, "cps", cps);
        // Passing x 5 moves the respawn to (5, 80) and the camera's local x to 14, and passing x
        // 10 moves the respawn to (10, 80). Reaching 40, beyond threshold2, locks scrolling,
        // removes time control and saves music set 2.
        walk(7);
        Assert.Equal(new Vector2(5, 80), pm.respawnPoint);
        Assert.Equal(14, cam.transform.localPosition.x);
        walk(12);
        Assert.Equal(new Vector2(10, 80), pm.respawnPoint);
        walk(40);
        Assert.True(find<levelData>("LevelData").disableScroll);
        Assert.True(pm.timeDisabled);
        Assert.Equal(2, saveManager.getMusicSet());
        // Six seconds later the camera has zoomed to size 18.5 near (172, 17.5, -5) and the music
        // manager's second source has stopped.
        EngineHost.StepSeconds(6);
        Assert.Equal(18.5f, cam.orthographicSize, 1);
        Assert.InRange(Vector3.Distance(new Vector3(172, 17.5f, -5), cam.transform.localPosition), 0, 0.05f);
        Assert.False(find<MusicManager>("MusicManager").GetComponents<AudioSource>()[1].isPlaying);
    }

    [Fact]
    public void scrollers_follow_the_player_one_way()
    {
        boot();
        player.controlDisabled = false;
        Camera cam = Scenes.obj("BossCam").AddComponent<Camera>();
        CameraScrollOneWay s = Scenes.obj("Scroller").AddComponent<CameraScrollOneWay>();
        Scenes.set(s, "cam", cam);
        Scenes.set(s, "endPos", 100f);
        CameraFollow f = Scenes.obj("Follow").AddComponent<CameraFollow>();
        f.offset = 2;
        // Walking right to 10 and then back to 4 leaves both cameras where they stood after 10, so
        // neither follows the player leftward.
        foreach (float x in new[] { 10f, 4f })
        {
            walk(x);
            EngineHost.StepSeconds(4);
            Assert.Equal(23, cam.transform.position.x, 1);
            Assert.Equal(8, f.transform.position.x);
        }
    }

    [Fact]
    public void music_crossfades_sets_and_survives_scene_loads()
    {
        // Saving music set 1 before boot makes the manager start with sources 0 and 2 at full
        // volume.
        saveManager.setMusicSet(1);
        saveManager.saveToXML();
        boot();
        MusicManager mm = find<MusicManager>("MusicManager");
        AudioSource[] s = mm.GetComponents<AudioSource>();
        Assert.Equal(new float[] { 1, 0, 1, 0, 0, 0 }, volumes(mm));
        // The crossfade to set 3 takes about 3 s. At 1.5 s source 4 is partly up, and by 3.1 s
        // only sources 0 and 4 play, with set 3 saved.
        mm.nextSet(3);
        mm.endSync();
        EngineHost.StepSeconds(1.5f);
        Assert.InRange(s[4].volume, 0.1f, 0.9f);
        EngineHost.StepSeconds(1.6f);
        Assert.Equal(new float[] { 1, 0, 0, 0, 1, 0 }, volumes(mm));
        Assert.Equal(new[] { true, false, false, false, true, false }, s.Select(a => a.isPlaying));
        Assert.Equal(3, mm.currentSource);
        Assert.Equal(3, saveManager.getMusicSet());

        // After loading Intro_0 the same single MusicManager remains. nextSet(0) starts source 1,
        // and fadeAllMusic brings all six sources to 0 within 3.1 s.
        find<SceneLoader>("MainCamera").loadScene("Intro_0");
        EngineHost.Step(3);
        Assert.Same(mm, Assert.Single(Object.FindObjectsOfType<MusicManager>()));
        mm.nextSet(0);
        Assert.True(s[1].isPlaying);
        mm.fadeAllMusic();
        EngineHost.StepSeconds(3.1f);
        Assert.Equal(new float[6], volumes(mm));
    }

    [Fact]
    public void ambient_parallax_energy_balls_fps_and_ending()
    {
        boot();
        levelData ld = find<levelData>("LevelData");
        ld.levelDist = new Vector2(0, 4);
        ld.lastScreen = 2;
        // Parallax: the parent at x 1, the view 10 to its right.
        GameObject bg = Scenes.obj("Layers", Scenes.obj("Backgrounds"));
        bg.transform.parent.position = Vector3.right;
        Scenes.obj("View", bg).AddComponent<Camera>().transform.position = new Vector3(11, 5, -10);
        Scenes.obj("Far", bg);
        backgrounds b = bg.AddComponent<backgrounds>();
        b.parallaxLayers = 2;
        b.parallaxSubtlety = 2;
        Scenes.obj("FPS").AddComponent<FPSCounter>();
        lightshaft_sway sway = Scenes.obj("Shaft").AddComponent<lightshaft_sway>();
        GameObject prefab = Scenes.obj("Ball"), em = Scenes.obj("Emitter");
        prefab.AddComponent<EnergyBall>();
        em.transform.position = new Vector3(2, 1, 0);
        em.transform.rotation = Quaternion.Euler(0, 0, 90);
        EnergyBallEmitter e = em.AddComponent<EnergyBallEmitter>();
        Scenes.set(e, "energyBall", prefab);
        EngineHost.StepSeconds(2.1f);
        // Stopping the emitter after 2.1 s leaves exactly one spawned ball besides the prefab,
        // which Single relies on.
        e.die();
        EnergyBall ball = Object.FindObjectsOfType<EnergyBall>().Single(x => x.gameObject != prefab);
        EngineHost.StepSeconds(2);
        Assert.Equal(new Vector3(-4, 0, 0), bg.transform.GetChild(1).position);
        // With 0.02 s frames the counter reads 20.0 ms, and 1 / 0.02 = 50 fps.
        Assert.Equal("20.0 ms (50 fps)", GUI.lastLabel);
        Assert.Equal(0.5f * Mathf.Sin(Time.time * 0.5f), sway.transform.localPosition.x, 4);
        // Spawned in the last band (y 5), flying up at 1 unit/s until 8 units away.
        Assert.InRange(ball.transform.position.y, 7, 7.2f);
        EngineHost.StepSeconds(7);
        // Seven more seconds destroy the ball, leaving only the prefab's EnergyBall.
        Assert.True(ball == null);
        Assert.Single(Object.FindObjectsOfType<EnergyBall>());

        GameObject fin = Scenes.obj("Ending");
        fin.tag = "Finish";
        // moveDown sets the Finish object's y to -4 at once.
        fin.AddComponent<Ending>().moveDown();
        Assert.Equal(-4, fin.transform.position.y);

        // Out of bounds: only the player's touch is reported.
        var log = new System.IO.StringWriter();
        // Console output is captured so the achievement report can be checked; it is restored
        // before the assertion on the captured text.
        var was = Console.Out;
        Console.SetOut(log);
        OOBAchievement oob = Scenes.obj("OOB").AddComponent<OOBAchievement>();
        oob.SendMessage("OnCollisionEnter2D", new Collision2D(fin.AddComponent<BoxCollider2D>()));
        Assert.Equal("", log.ToString());
        oob.SendMessage("OnCollisionEnter2D", new Collision2D(player.GetComponent<Collider2D>()));
        Console.SetOut(was);
        Assert.Contains("Achievement Get", log.ToString());
    }

    [Fact]
    public void texts_read_line_n_with_line_breaks()
    {
        // Lines are read by number, and the expected texts hold real line breaks where the stored
        // lines mark them.
        Assert.Equal("New Game", textManager.getMenuLine(1));
        Assert.Equal("Level design\nPuzzles and the hand of time", textManager.getCreditsLine(4));
        Assert.Equal("Thanks for playing\nagain", textManager.getDLCCreditsLine(6));
    }
}
