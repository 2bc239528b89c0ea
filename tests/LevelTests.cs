/*
 * Level objects are assembled in code on top of the booted intro scene. Tests drive them by
 * stepping the clock and by sending trigger and collision messages to scripts by hand. Small
 * builders create platforms, switches, buttons, a magnet and doors with exactly the children and
 * components that each script looks up, and they set non-public fields by name through Scenes.set.
 * Assertions read collider offsets, colours, light levels, positions, scene loads and save state.
 * Several tests check that a player death or a level change resets these objects together.
 */
using System;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Each call adds a new PolygonCollider2D, so calling it twice gives an object two of them;
    /// door() relies on this.
    /// </summary>
    static PolygonCollider2D poly(GameObject g) => g.AddComponent<PolygonCollider2D>();

    static void set(object o, params object[] fields)
    {
        // fields is read as name/value pairs: set(s, "a", 1, "b", 2) sets a to 1 and then b to 2.
        for (int i = 0; i < fields.Length; i += 2) Scenes.set(o, (string)fields[i], fields[i + 1]);
    }

    static void at(float x, float y, Vector3 p)
    {
        // Values are compared after rounding to two decimal places, so an actual 77.918 matches an
        // expected 77.92.
        Assert.Equal(x, p.x, 2);
        Assert.Equal(y, p.y, 2);
    }

    static Collider2D body => player.GetComponent<Collider2D>();

    /// <summary>
    /// Playing means control is on, the body is not kinematic and the box collider is enabled; all
    /// three must hold.
    /// </summary>
    static void playing(PlayerMovement p) =>
        Assert.True(!p.controlDisabled && !p.GetComponent<Rigidbody2D>().isKinematic && p.GetComponent<BoxCollider2D>().enabled);

    // A switched platform: collider, sprite, and an indicator with its light.
    static GameObject plat()
    {
        // Indicator must be the first child, because ind() reads child 0; Glow sits under the
        // indicator.
        GameObject g = Scenes.obj("Plat");
        poly(g);
        g.AddComponent<collisionControl>().manualLevelControl = true;
        g.AddComponent<SpriteRenderer>();
        GameObject i = Scenes.obj("Indicator", g);
        i.AddComponent<SpriteRenderer>();
        i.AddComponent<Light2D>();
        Scenes.obj("Glow", i);
        return g;
    }

    static SpriteRenderer ind(GameObject plat) => plat.transform.GetChild(0).GetComponent<SpriteRenderer>();
    static Light2D light(GameObject plat) => plat.GetComponentInChildren<Light2D>();

    // on is solid, opaque, lit green; off is moved away, see-through, lit red.
    static void solid(GameObject on, GameObject off)
    {
        // The switched-off platform's indicator and light both take red at half alpha.
        Color green = new Color(0, 1, 0, 1), red = new Color(1, 0, 0, 0.5f);
        // A solid platform has collider offset y 0 and sprite alpha 1. A platform that is off has
        // offset y 1000 and alpha 0.5. The expected text is look(on) and look(off) joined by a
        // space.
        Assert.Equal($"0 1 {green}{green} 1000 0.5 {red}{red}", look(on) + " " + look(off));
    }

    /// <summary>
    /// The two colours are concatenated with no separator between them, and both are compared
    /// through their string form.
    /// </summary>
    static string look(GameObject p) =>
        $"{p.GetComponent<PolygonCollider2D>().offset.y} {p.GetComponent<SpriteRenderer>().color.a} {ind(p).color}{light(p).color}";

    static manualPlatSwitch manual()
    {
        manualPlatSwitch m = Scenes.obj("Manual", null, "PlatformManual").AddComponent<manualPlatSwitch>();
        // The two platforms' indicators are passed to the switch as well, taken from child 0 of
        // each platform.
        m.plat1 = plat();
        m.plat2 = plat();
        set(m, "indicator1", ind(m.plat1), "indicator2", ind(m.plat2));
        return m;
    }

    static GameObject button(manualPlatSwitch m)
    {
        // The button's first child, RedLight, is the object whose active state the tests read.
        // platformScripts receives a one-element array holding m.
        GameObject b = Scenes.obj("Button", null, "Button");
        Scenes.obj("RedLight", b);
        b.AddComponent<AudioSource>();
        set(b.AddComponent<switchButton>(), "platformScripts", new[] { m });
        return b;
    }

    [Theory, InlineData(true), InlineData(false)]
    public void switch_swaps_solid_platform_and_fades_lights_in(bool startingState)
    {
        boot();
        GameObject a = plat(), b = plat();
        // startingState true makes plat1 the solid one after the first second; false makes plat2
        // solid.
        platSwitch s = Scenes.obj("Switch").AddComponent<platSwitch>();
        set(s, "startingState", startingState, "plat1", a, "plat2", b, "indicator1", ind(a), "indicator2", ind(b));
        EngineHost.StepSeconds(1);
        solid(startingState ? a : b, startingState ? b : a);
        // changeStatePublic swaps the platforms immediately and drops the light to 0. The light is
        // back at 1 after 3.4 seconds.
        s.changeStatePublic();
        solid(startingState ? b : a, startingState ? a : b);
        Assert.Equal(0f, light(a).intensity);
        EngineHost.StepSeconds(3.4f);
        Assert.Equal(1f, light(a).intensity);
    }

    [Fact]
    public void button_toggles_once_until_player_left_and_landed()
    {
        boot();
        // The boot leaves control off, so it is switched on and the player is placed on its
        // respawn point before pressing.
        player.controlDisabled = false;
        player.transform.position = player.respawnPoint;
        manualPlatSwitch m = manual();
        GameObject b = button(m), other = button(m);
        // The new objects are stepped through two frames before any message is sent to them.
        EngineHost.Step(2);
        b.SendMessage("OnTriggerEnter2D", body);
        solid(m.plat1, m.plat2);
        // Both buttons drive the same switch, and the other button's RedLight turns off too.
        Assert.False(other.transform.GetChild(0).gameObject.activeSelf);
        b.SendMessage("OnTriggerExit2D", body);
        player.transform.position = Vector3.zero;
        // With the player moved to the origin, the second entry leaves plat1 solid; only after
        // moving back to the respawn point does a third entry swap the platforms.
        EngineHost.StepSeconds(0.5f);
        b.SendMessage("OnTriggerEnter2D", body);
        solid(m.plat1, m.plat2);
        player.transform.position = player.respawnPoint;
        EngineHost.StepSeconds(0.2f);
        b.SendMessage("OnTriggerEnter2D", body);
        solid(m.plat2, m.plat1);
    }

    // A magnet platform at (0, 0) drawn to targets at x 4 and -4.
    static platMagnet magnet()
    {
        // The magnet starts at the origin; its two targets sit at x 4 and x -4.
        GameObject g = Scenes.obj("Magnet", null, "Platform");
        poly(g);
        g.AddComponent<Rigidbody2D>();
        g.AddComponent<SpriteShapeRenderer>();
        g.AddComponent<collisionControl>().manualLevelControl = true;
        platMagnet m = g.AddComponent<platMagnet>();
        // poly returns the target's collider, and that collider's transform is the target's own,
        // so this places Target at x 4.
        poly(m.attractedTo = Scenes.obj("Target")).transform.localPosition = new Vector3(4, 0, 0);
        poly(m.attractedTo2 = Scenes.obj("Target2")).transform.localPosition = new Vector3(-4, 0, 0);
        return m;
    }

    [Fact]
    public void magnet_drifts_to_target_else_second_else_home_stops_on_contact()
    {
        boot();
        platMagnet m = magnet();
        Func<float> x = () => m.transform.localPosition.x;
        EngineHost.StepSeconds(1);
        // After one second the magnet is between x 1 and 3, moving toward the first target at 4.
        Assert.InRange(x(), 1, 3);
        // Disabling the first target's collider turns the magnet toward the second target at -4.
        m.attractedTo.GetComponent<Collider2D>().enabled = false;
        EngineHost.StepSeconds(3);
        Assert.InRange(x(), -4, -1);
        // A stay contact with a Platform-tagged collider stops the magnet, so one more second
        // leaves x unchanged.
        m.SendMessage("OnCollisionStay2D", new Collision2D(find<Collider2D>("Platform")));
        float stopped = x();
        EngineHost.StepSeconds(1);
        Assert.Equal(stopped, x());
        // With both targets' colliders off, the magnet heads home: two seconds later it is between
        // -1 and -0.1.
        m.attractedTo2.GetComponent<Collider2D>().enabled = false;
        EngineHost.StepSeconds(2);
        Assert.InRange(x(), -1, -0.1f);
        // reset snaps the magnet straight to x 0 without stepping.
        m.reset();
        Assert.Equal(0, x());
    }

    [Fact]
    public void freeze_platform_reset_puts_it_back()
    {
        boot();
        GameObject f = Scenes.obj("Freeze", null, "Platform");
        f.transform.localPosition = new Vector3(1, 2, 0);
        poly(f);
        platFreeze pf = f.AddComponent<platFreeze>();
        pf.attractedTo = Scenes.obj("Goal");
        poly(pf.attractedTo);
        // One step lets the platform start at (1, 2) before it is moved to (4, 5); reset must put
        // it back at (1, 2).
        EngineHost.Step();
        f.transform.localPosition = new Vector3(4, 5, 0);
        pf.reset();
        at(1, 2, f.transform.localPosition);
    }

    [Fact]
    public void collision_respawns_player_and_resets_level()
    {
        boot();
        PlayerMovement p = player;
        Transform hand = find<Transform>("Hand");
        manualPlatSwitch m = manual();
        GameObject b = button(m);
        platMagnet mag = magnet();
        EngineHost.Step(2);
        // The button press makes plat1 solid, and the hand is moved far away. Three seconds later
        // the magnet is past x 3, so the reset below has several things to undo.
        b.SendMessage("OnTriggerEnter2D", body);
        hand.position = new Vector3(5, -10, -7);
        EngineHost.StepSeconds(3);
        Assert.True(mag.transform.localPosition.x > 3);
        // Touching a Collision-tagged object starts a respawn. The loop steps until the player
        // reaches the respawn point, with a cap of 300 frames.
        p.SendMessage("OnTriggerEnter2D", poly(Scenes.obj("Spikes", null, "Collision")));
        for (int i = 0; i < 300 && (Vector2)p.transform.position != p.respawnPoint; i++) EngineHost.Step();
        at(-7.4f, 77.92f, p.transform.position);
        // The respawn returns the hand below x -9.5, relights the button, snaps the magnet to 0
        // and swaps the platforms back to plat2 solid, the state before the press.
        Assert.True(hand.position.x < -9.5f && b.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(0, mag.transform.localPosition.x);
        solid(m.plat2, m.plat1);
        EngineHost.StepSeconds(1);
        playing(p);

        // Checkpoints move the respawn point; a DLC respawn past screen 2 lands a screen back.
        GameObject g = Scenes.obj("Checkpoints");
        // The checkpoints object gets two AudioSources before the script is added.
        g.AddComponent<AudioSource>();
        g.AddComponent<AudioSource>();
        checkpoints c = g.AddComponent<checkpoints>();
        set(c, "threshold", 1000f);
        Array cps = (Array)Scenes.get(c, "cps");
        // The first checkpoint is edited through GetValue and stored back with SetValue, so the
        // change reaches the array even if the elements are copied out.
        object cp = cps.GetValue(0);
        set(cp, "xPos", 5f, "newSpawnPos", new Vector2(6, 2));
        cps.SetValue(cp, 0);
        EngineHost.Step();
        // The player has not passed xPos 5 yet, so the respawn point is still the intro's.
        at(-7.4f, 77.92f, p.respawnPoint);
        p.transform.position = new Vector3(8, 2, 0);
        // With the player at x 8, past xPos 5, one step moves the respawn point to (6, 2).
        EngineHost.Step();
        saveManager.setDLC(true);
        HandMovement.level = 3;
        p.respawn(false);
        EngineHost.StepSeconds(1);
        // A DLC respawn at level 3 lands at (6, 22): the checkpoint's y of 2 plus 20.
        at(6, 22, p.transform.position);
    }

    [Fact]
    public void fragment_carries_player_into_next_level()
    {
        // Lab_1 is built like the intro but with its spawn at (3, 78), so arriving there can be
        // told apart from respawning.
        EngineHost.RegisterScene("Lab_1", () =>
        {
            Scenes.Intro_0();
            // The old level's data is untagged by now.
            find<levelData>("LevelData").spawnPosition = new Vector2(3, 78);
        });
        boot();
        PlayerMovement p = player;
        GameObject last = GameObject.FindGameObjectWithTag("LastSection");
        p.SendMessage("OnCollisionEnter2D", new Collision2D(find<Collider2D>("Fragment")));
        EngineHost.StepSeconds(1);
        // Within one second the save already reads Lab_1 and Intro_0 has unloaded. The old
        // LastSection, named "1", is kept at y -40 until the new level is active.
        Assert.Equal("Lab_1", saveManager.getSaveData(0).level);
        Assert.False(SceneManager.GetSceneByName("Intro_0").isLoaded);
        Assert.True(last != null && last.name == "1" && last.transform.position.y == -40);
        EngineHost.StepSeconds(1);
        Assert.Equal("Lab_1", SceneManager.GetActiveScene().name);
        // One second later Lab_1 is active, the old section is gone and HandMovement.level has
        // gone from 1 to 2.
        Assert.True(last == null && HandMovement.level == 2);
        at(3, 78, p.transform.position);
        playing(p);

        // No physics here: the player is moved as walking would, and the new level's cameras follow.
        p.transform.position = new Vector3(5, 78, 0);
        // After one step at x 5, both of the new level's cameras sit at local x 10.
        EngineHost.Step();
        GameObject[] cams = GameObject.FindGameObjectsWithTag("Cameras");
        Assert.Equal(2, cams.Length);
        Assert.All(cams, c => Assert.Equal(10, c.transform.localPosition.x, 3));
    }

    // A door: its fade sprite (child 0), its frame's mesh (child 1) and colliders.
    static Door door(int num, int req = -1)
    {
        // The fade sprite has to be child 0 and the frame child 1, so that GetComponentInChildren
        // finds the sprite and the mesh.
        GameObject g = Scenes.obj("Door");
        Scenes.obj("Fade", g).AddComponent<SpriteRenderer>();
        Scenes.obj("Mesh", Scenes.obj("Frame", g)).AddComponent<MeshRenderer>().material = new Material(Shader.Find("Door"));
        // The box collider starts disabled; the last-door test expects it enabled once the door
        // has dropped into place.
        g.AddComponent<BoxCollider2D>().enabled = false;
        poly(g);
        poly(g);
        g.AddComponent<collisionControl>().manualLevelControl = true;
        // doorNum and doorReq come from the arguments, with req -1 when a test gives none. Every
        // door loads Lab_1.
        Door d = g.AddComponent<Door>();
        set(d, "doorNum", num, "doorReq", req, "sceneToLoad", "Lab_1");
        return d;
    }

    static void enter(Door d) => d.SendMessage("OnCollisionEnter2D", new Collision2D(body));

    /// <summary>
    /// A door counts as locked only when the frame material's _opacity is exactly 0.25 and its
    /// second polygon collider is off.
    /// </summary>
    static bool locked(Door d) => d.GetComponentInChildren<MeshRenderer>().material.GetFloat("_opacity") == 0.25f && !d.GetComponents<PolygonCollider2D>()[1].enabled;

    [Theory, InlineData(true), InlineData(false)]
    public void door_saves_and_loads_its_scene_through_loading(bool saveType)
    {
        // The Hub scene holds a levelData marked as a hub with nextScene Lab_2, and one door whose
        // saveType is set by the case.
        EngineHost.RegisterScene("Hub", () =>
        {
            set(Scenes.obj("LevelData", null, "LevelData").AddComponent<levelData>(), "isHub", true, "nextScene", "Lab_2");
            set(door(0), "saveType", saveType);
        });
        EngineHost.RegisterScene("Lab_1", Scenes.Intro_0);
        boot();
        SceneManager.LoadSceneAsync("Hub", LoadSceneMode.Additive);
        EngineHost.Step(2);
        string loads = "";
        // The handler is subscribed after the hub has loaded, so only the loads caused by the door
        // are recorded.
        SceneManager.sceneLoaded += (s, m) => loads += s.name + " ";
        Door d = GameObject.Find("Door").GetComponent<Door>();
        Material fade = d.GetComponentInChildren<SpriteRenderer>().material;
        enter(d);
        // With saveType true the door saves its own scene, Lab_1, and marks part 0. With false it
        // saves levelData's nextScene, Lab_2, and leaves part 0 unset.
        Assert.Equal(saveType ? "Lab_1" : "Lab_2", saveManager.getLevel());
        Assert.Equal(saveType, saveManager.getHubProgress(0));
        EngineHost.StepSeconds(2.2f);
        // The door loads Loading first, then Lab_1, then GlobalAssets, all within 2.2 seconds.
        Assert.Equal("Loading Lab_1 GlobalAssets ", loads);
        Assert.Equal("Lab_1", SceneManager.GetActiveScene().name);
        at(-7.4f, 77.92f, player.transform.position);
        playing(player);
        EngineHost.StepSeconds(1);
        Assert.Equal(1.5f, fade.GetFloat("_CircleSize"));
    }

    [Fact]
    public void door_start_rules_by_hub_progress()
    {
        boot();
        levelData ld = find<levelData>("LevelData");
        ld.isHub = true;
        saveManager.setHubProgress(0, true);
        Door visited = door(0), open = door(1);
        EngineHost.Step(2);
        // In a hub, door 0 is destroyed because part 0 is done, so it compares equal to null; door
        // 1 stays unlocked.
        Assert.True(visited == null && !locked(open));

        ld.isHub = false;
        saveManager.setDLC(true);
        // With the DLC on, these parts go to the DLC's set. Door 2 (requirement 0) is removed,
        // door 3 (requirement 2) is locked and door 1 (requirement 0) is not.
        saveManager.setHubProgress(0, true);
        saveManager.setHubProgress(2, true);
        Door gone = door(2, 0), needsAll = door(3, 2), needsFirst = door(1, 0);
        EngineHost.Step(2);
        Assert.True(gone == null && locked(needsAll) && !locked(needsFirst));
    }

    [Fact]
    public void last_door_needs_both_hub_parts_and_leaves_with_music()
    {
        EngineHost.RegisterScene("Lab_1", Scenes.Intro_0);
        boot();
        saveManager.setHubProgress(0, true);
        Door hidden = door(0), d = null;
        hidden.lastDoor = true;
        EngineHost.Step(2);
        // With only part 0 done, the last door is deactivated.
        Assert.False(hidden.gameObject.activeSelf);
        // With both parts done, the second last door drops to local y -3 and has its box collider
        // enabled within 3.1 seconds.
        saveManager.setHubProgress(1, true);
        (d = door(0)).lastDoor = true;
        EngineHost.StepSeconds(3.1f);
        Assert.True(d.transform.localPosition.y == -3 && d.GetComponent<BoxCollider2D>().enabled);

        // Music set 0 plays on source 1.
        AudioSource[] music = find<MusicManager>("MusicManager").GetComponents<AudioSource>();
        // Entering the last door clears both main parts and saves Lab_1.
        enter(d);
        Assert.False(saveManager.getHubProgress(0) || saveManager.getHubProgress(1));
        Assert.Equal("Lab_1", saveManager.getLevel());
        EngineHost.StepSeconds(3.5f);
        // Both music sources are silent 3.5 seconds after entering; 5.5 seconds later source 1 is
        // back at volume 1.
        Assert.True(music[0].volume == 0 && music[1].volume == 0);
        EngineHost.StepSeconds(5.5f);
        Assert.True(music[1].volume == 1);
    }

    /// <summary>
    /// parts is a bitmask with bit i standing for part i: 3 sets parts 0 and 1, and 33 sets parts 0
    /// and 5.
    /// </summary>
    [Theory]
    [InlineData(false, 0, false, -2, 182, 21)]
    [InlineData(false, 3, true, 5, 181, -28.3f)]
    [InlineData(true, 33, false, -6.16f, 183.2f, -11.84f)]
    public void hub_start_sets_spawn_sky_and_exit_by_progress(bool dlc, int parts, bool complete, float x, float y, float sky)
    {
        EngineHost.RegisterScene("Hub", () =>
        {
            GameObject l = Scenes.obj("LevelData", null, "LevelData");
            l.AddComponent<levelData>();
            l.AddComponent<hubSetSpawn>();
            l.AddComponent<returnToLast>();
            set(Scenes.obj("Sky").AddComponent<TimeOfDay>(), "hubVer", true, "background", Scenes.obj("Backdrop").transform,
                "lightGroup1", Scenes.obj("L1"), "lightGroup2", Scenes.obj("L2"), "lightGroup3", Scenes.obj("L3"));
            set(Scenes.obj("End").AddComponent<endTransition>(), "fragment", Scenes.obj("Fragment"), "door", Scenes.obj("Exit"));
        });
        // The level is set directly rather than through save(), because Hub was registered just
        // above with its own builder.
        saveManager.setLevel("Hub");
        saveManager.setDLC(dlc);
        // All six parts are written, so bits that are clear reset parts explicitly as well.
        for (int i = 0; i < 6; i++) saveManager.setHubProgress(i, (parts >> i & 1) == 1);
        if (complete) saveManager.setComplete();
        boot();
        at(x, y, player.respawnPoint);
        Assert.Equal(sky, GameObject.Find("Backdrop").transform.localPosition.y);
        // == binds tighter than &&. With the game complete, the fragment is gone and the exit
        // exists; otherwise it is the reverse. GameObject.Find sees only active objects.
        Assert.True(GameObject.Find("Fragment") == null == complete && GameObject.Find("Exit") != null == complete);
        // Whatever the progress, levelData's nextScene ends up as Hub.
        Assert.Equal("Hub", find<levelData>("LevelData").nextScene);
    }
}
