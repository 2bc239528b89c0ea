using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built in code: only the objects, tags, layers, components and inspector values
/// the scripts read. registerAll registers them in build order.
/// </summary>
public static class Scenes
{
    /// <summary>The render textures the level cameras draw into (project assets, shared by the scenes).</summary>
    public static RenderTexture[] renders;
    /// <summary>The music and SFX mixers the volume sliders drive.</summary>
    public static AudioMixer mixer, sfxMixer;
    /// <summary>The player's input actions, named by the tutorial texts.</summary>
    public static InputActionAsset actions;

    public static void registerAll()
    {
        renders = new[] { new RenderTexture(1920, 1080, 24), new RenderTexture(1920, 1080, 24), new RenderTexture(1920, 1080, 24) };
        mixer = new AudioMixer();
        sfxMixer = new AudioMixer();
        actions = inputActions();
        EngineHost.RegisterScene("Startup", Startup);
        EngineHost.RegisterScene("GlobalAssets", GlobalAssets);
        EngineHost.RegisterScene("Loading", Loading);
        EngineHost.RegisterScene("Intro_0", Intro_0);
    }

    // Scene 0: the startup object and its black fade, the title menu.
    public static void Startup()
    {
        GameObject fade = ui("BlackFade", null);
        fade.AddComponent<CanvasGroup>().alpha = 1;
        obj("Startup").AddComponent<startup>().blackfade = fade;

        GameObject main = ui("MainMenu", null);
        main.AddComponent<CanvasGroup>().interactable = false;
        main.AddComponent<MainMenuController>();
        GameObject cont = ui("ContinueText", main);
        cont.AddComponent<Text>().text = "Continue";
        cont.AddComponent<continueText>();
        GameObject dlc = ui("DLCImage", main);
        dlc.AddComponent<Image>();
        dlc.AddComponent<UIDLCImg>();

        pauseMenu("TitleMenu", true);
    }

    // Loaded beside every level: player, hand, the two screen planes, main camera, music, pause menu.
    public static void GlobalAssets()
    {
        GameObject hand = obj("Hand", null, "Hand");
        GameObject handChild = obj("Hand2", hand);
        HandMovement hm = hand.AddComponent<HandMovement>();

        GameObject player = obj("Player", null, "Player");
        Rigidbody2D rb = player.AddComponent<Rigidbody2D>();
        rb.sharedMaterial = new PhysicsMaterial2D("Player") { friction = 10 };
        // Body and feet (turned off while respawning), then the two feet sensors that let a rising cut carry the player.
        box(player, new Vector2(0.3f, 0.5f), new Vector2(0, 0.02f), false);
        box(player, new Vector2(0.2f, 0.6f), Vector2.zero, false);
        box(player, new Vector2(0.1f, 0.05f), new Vector2(-0.1f, -0.3f), true);
        box(player, new Vector2(0.1f, 0.05f), new Vector2(0.1f, -0.3f), true);
        audio(player, "Jump", 0.4f);
        audio(player, "Land", 0.3f);
        player.AddComponent<PlayerInput>().currentControlScheme = "Keyboard";
        SpriteRenderer r1 = sprite(player, "Sprite1"), r2 = sprite(player, "Sprite2");
        PlayerMovement pm = player.AddComponent<PlayerMovement>();
        set(pm, "hand", hm);
        set(pm, "hand2", handChild.transform);
        set(pm, "LandPuff", obj("LandPuff"));
        set(pm, "secretNormalSprite", r1.sprite);
        set(pm, "secretSprite", blankSprite());
        set(pm, "secretr1", r1);
        set(pm, "secretr2", r2);

        // The level previews (peek), shared by both planes: plane 2 draws them, plane 1's are read by reflections.
        GameObject preview = obj("Preview");
        MeshRenderer[] previews = new MeshRenderer[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject p = obj("Preview" + (i + 1), preview);
            p.AddComponent<MeshFilter>();
            previews[i] = p.AddComponent<MeshRenderer>();
        }
        preview.SetActive(false);
        Material[] rtMats = new Material[3];
        for (int i = 0; i < 3; i++)
        {
            rtMats[i] = material("RT" + (i + 1));
            rtMats[i].mainTexture = renders[i];
        }
        for (int n = 1; n <= 2; n++)
        {
            GameObject plane = obj("Plane" + n, null, n.ToString());
            plane.AddComponent<MeshFilter>();
            plane.AddComponent<MeshRenderer>().material = rtMats[n - 1];
            plane.AddComponent<PolygonCollider2D>().isTrigger = true;
            MeshControl mc = plane.AddComponent<MeshControl>();
            mc.whichPlane = n;
            mc.previewObject = preview;
            mc.levelPreview1 = previews[0];
            mc.levelPreview2 = previews[1];
            mc.levelPreview3 = previews[2];
            set(mc, "rtMats", rtMats);
            set(mc, "player", pm);
        }

        GameObject cam = obj("Main Camera", null, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<SceneLoader>();

        GameObject music = obj("MusicManager", null, "MusicManager");
        audio(music, "Base", 120).loop = true;
        for (int i = 0; i < 5; i++) audio(music, "Set" + i, 120).loop = true;
        music.AddComponent<MusicManager>();

        pauseMenu("PauseMenu", false);
        obj("EventSystem").AddComponent<EventSystem>();
    }

    // Between levels: a camera and the scene loader the doors call.
    public static void Loading()
    {
        GameObject cam = obj("Main Camera", null, "MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<SceneLoader>();
    }

    // The first level: two screens (levels "2" and "3"), the intro cutscene, the fragment, tutorials.
    public static void Intro_0()
    {
        GameObject ldo = obj("LevelData", null, "LevelData");
        levelData ld = ldo.AddComponent<levelData>();
        ld.nextScene = "Lab_1";
        // Where the cutscene leaves the player, standing on the first screen's floor.
        ld.spawnPosition = new Vector2(-7.4f, 77.92f);
        ld.lastScreen = 3;
        ld.levelDist = new Vector2(0, 20);
        ld.levelType = 0;
        ldo.AddComponent<introScene>();

        // Screen n sits at y 80 + (n - 2) * levelDist.y; the last one is kept as the bridge into the next level.
        GameObject first = null;
        for (int n = 2; n <= 3; n++)
        {
            GameObject level = obj(n.ToString(), null, n == 3 ? "LastSection" : null);
            level.transform.position = new Vector3(0, 80 + (n - 2) * 20, 0);
            if (n == 2) first = level;
            // cameraController takes its screen from its grandparent's name; the intro pans the first one down.
            GameObject c = obj("Cam" + (n - 1), obj("Cameras", level), "Cameras");
            c.transform.localPosition = new Vector3(0, n == 2 ? 3 : 0, -10);
            c.AddComponent<Camera>();
            c.AddComponent<UniversalAdditionalCameraData>();
            cameraController cc = c.AddComponent<cameraController>();
            cc.Render1 = renders[0];
            cc.Render2 = renders[1];
            cc.Render3 = renders[2];

            // The floor's top is at local y -2.38, so a player at the spawn point stands on it; the cut clips it
            // (collisionControl splices the cut into a path that runs clockwise from the top left).
            GameObject floor = obj("Floor", level, "Platform");
            floor.layer = LayerMask.NameToLayer("Ignore Raycast");
            floor.transform.localPosition = new Vector3(0, -3.38f, 0);
            Vector2[] points = { new Vector2(-12, 1), new Vector2(12, 1), new Vector2(12, -1), new Vector2(-12, -1) };
            floor.AddComponent<PolygonCollider2D>().points = points;
            // The uncut shape, a trigger the cut's rays still find where the shown part grows.
            PolygonCollider2D whole = floor.AddComponent<PolygonCollider2D>();
            whole.points = points;
            whole.isTrigger = true;
            floor.AddComponent<collisionControl>();
        }

        GameObject frag = obj("Fragment", first, "Fragment");
        frag.transform.localPosition = new Vector3(6, -1.88f, 0);
        frag.AddComponent<BoxCollider2D>();
        audio(frag, "Rift", 6).volume = 0;
        obj("Rift", frag).AddComponent<MeshRenderer>().materials = new[] { material("Rift"), material("RiftGlow") };

        tutorial(first, "TutorialMove", new Vector3(-5, 0, 0), "Press ", "Move", " to walk");
        tutorial(first, "TutorialTime", new Vector3(3, 0, 0), "Press ", "Time", " to move time");
    }

    // A pause menu with the UI it reads; as the title menu (isNewGame) it has the new-game button.
    static void pauseMenu(string name, bool isNewGame)
    {
        GameObject root = ui(name, null);
        GameObject panel = ui("Menu", root);
        panel.AddComponent<CanvasGroup>().interactable = false;
        GameObject bg = ui("Background", panel);
        bg.transform.localPosition = new Vector3(704, 0, 0);
        bg.transform.localScale = new Vector3(2, 1, 1);

        Button newGame = button("NewGameButton", panel), resume = button("ResumeButton", panel);
        Button settings = button("SettingsButton", panel);
        button("SavesButton", panel);
        button("QuitButton", panel);
        newGame.navigation = new Navigation { selectOnDown = settings };
        resume.navigation = new Navigation { selectOnDown = settings };

        GameObject settingsMenu = subMenu("Settings", panel), savesMenu = subMenu("Saves", panel);
        GameObject video = subMenu("Video", settingsMenu), sound = subMenu("Audio", settingsMenu);
        GameObject slot = subMenu("SaveSlot", savesMenu);
        volume(sound, "MusicVolume", mixer);
        volume(sound, "SFXVolume", sfxMixer);

        // Added after the sliders, so that they start before it hides their submenu.
        PauseMenu menu = root.AddComponent<PauseMenu>();
        menu.isNewGame = isNewGame;
        set(menu, "subMenusL1", new[] { settingsMenu, savesMenu });
        set(menu, "subMenusL2", new[] { video, sound, slot });

        set(menu, "fullscreenSelect", ui("Fullscreen", video).AddComponent<Toggle>());
        set(menu, "vsyncSelect", ui("VSync", video).AddComponent<Toggle>());
        set(menu, "fasterHandSelect", ui("FasterHand", video).AddComponent<Toggle>());
        set(menu, "resSelect", ui("Resolution", video).AddComponent<Dropdown>());
        Dropdown light = ui("Lighting", video).AddComponent<Dropdown>();
        light.AddOptions(new List<string> { "Low", "High" });
        set(menu, "lightSelect", light);

        set(menu, "background", bg.GetComponent<RectTransform>());
        set(menu, "saveMenuText", text("SlotTitle", slot, ""));
        set(menu, "saveMenuInfoText", text("SlotInfo", slot, ""));
        set(menu, "saveLoadText", text("SlotLoad", slot, "Load"));
        Text[] slots = new Text[saveSlots];
        for (int i = 0; i < slots.Length; i++) slots[i] = text("Slot" + (i + 1), savesMenu, "Slot " + (i + 1));
        set(menu, "saveTexts", slots);
        set(menu, "button_newgame", newGame.gameObject);
        set(menu, "button_resumegame", resume.gameObject);
        set(menu, "firstSelected", (isNewGame ? newGame : resume).gameObject);
    }

    /// <summary>Save slots the save menu has a label for.</summary>
    const int saveSlots = 3;

    static GameObject subMenu(string name, GameObject parent)
    {
        GameObject g = ui(name, parent);
        g.AddComponent<CanvasGroup>().alpha = 0;
        return g;
    }

    static Button button(string name, GameObject parent)
    {
        GameObject g = ui(name, parent);
        g.AddComponent<Image>();
        text("Label", g, name.Replace("Button", ""));
        return g.AddComponent<Button>();
    }

    static Text text(string name, GameObject parent, string value)
    {
        Text t = ui(name, parent).AddComponent<Text>();
        t.text = value;
        return t;
    }

    static void volume(GameObject parent, string saveName, AudioMixer mixer)
    {
        GameObject g = ui(saveName, parent);
        Slider s = g.AddComponent<Slider>();
        s.value = 1;
        Volume v = g.AddComponent<Volume>();
        set(v, "mixer", mixer);
        set(v, "saveName", saveName);
    }

    static void tutorial(GameObject level, string name, Vector3 pos, string prefix, string action, string suffix)
    {
        GameObject g = obj(name, level, "Tutorial");
        g.transform.localPosition = pos;
        g.AddComponent<TextMeshPro>().alpha = 0;
        TutorialText t = g.AddComponent<TutorialText>();
        set(t, "prefix", prefix);
        set(t, "action", action);
        set(t, "suffix", suffix);
        set(t, "inputActions", actions);
    }

    // Walking and moving time, each with keyboard and controller bindings.
    static InputActionAsset inputActions()
    {
        InputActionAsset asset = new InputActionAsset();
        asset.actions.Add(action("Move", "<Keyboard>/a", "<Keyboard>/d", "<Gamepad>/leftStick"));
        asset.actions.Add(action("Time", "<Keyboard>/leftArrow", "<Keyboard>/rightArrow", "<Gamepad>/rightStick"));
        return asset;
    }

    // Two keyboard keys and a controller stick.
    static InputAction action(string name, string key1, string key2, string stick)
    {
        InputAction a = new InputAction(name);
        a.bindings.Add(new InputBinding { path = key1, groups = "Keyboard" });
        a.bindings.Add(new InputBinding { path = key2, groups = "Keyboard" });
        a.bindings.Add(new InputBinding { path = stick, groups = "Controller" });
        return a;
    }

    /// <summary>A new object, tagged and under a parent where given.</summary>
    public static GameObject obj(string name, GameObject parent = null, string tag = null)
    {
        GameObject g = new GameObject(name);
        if (tag != null) g.tag = tag;
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }

    static GameObject ui(string name, GameObject parent)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }

    static void box(GameObject g, Vector2 size, Vector2 offset, bool trigger)
    {
        BoxCollider2D b = g.AddComponent<BoxCollider2D>();
        b.size = size;
        b.offset = offset;
        b.isTrigger = trigger;
    }

    static AudioSource audio(GameObject g, string clip, float seconds)
    {
        AudioSource s = g.AddComponent<AudioSource>();
        s.clip = AudioClip.Create(clip, (int)(seconds * 44100), 1, 44100, false);
        return s;
    }

    static SpriteRenderer sprite(GameObject parent, string name)
    {
        GameObject g = obj(name, parent);
        SpriteRenderer r = g.AddComponent<SpriteRenderer>();
        r.sprite = blankSprite();
        g.AddComponent<Animator>();
        return r;
    }

    static Sprite blankSprite()
    {
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }

    static Material material(string name)
    {
        return new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = name };
    }

    /// <summary>Sets a field by name, private [SerializeField] ones too, as the inspector does.</summary>
    public static void set(object target, string field, object value)
    {
        fieldOf(target, field).SetValue(target, value);
    }

    /// <summary>Reads a field by name, private ones too.</summary>
    public static object get(object target, string field)
    {
        return fieldOf(target, field).GetValue(target);
    }

    static FieldInfo fieldOf(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }
}
