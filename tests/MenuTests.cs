/*
 * Pause and title menus are driven through PauseMenu's public methods and its input callback,
 * after booting to the title or playing through the intro with play(). Toggles, dropdowns, submenu
 * arrays and the player's speed are read by name through Scenes.get. Results are checked on Time,
 * Screen, QualitySettings, PlayerPrefs, the audio mixers, the cameras and the player. The title
 * menu and the in-game pause menu are separate PauseMenu objects, so several tests change a
 * setting on one and read it back on the other once play has begun.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Defaults to the in-game pause menu; pass "TitleMenu" to get the title's copy.
    /// </summary>
    static PauseMenu menu(string name = "PauseMenu") => GameObject.Find(name).GetComponent<PauseMenu>();

    static T field<T>(object o, string name) => (T)Scenes.get(o, name);

    /// <summary>
    /// Builds an input context in the given phase; the tests expect only Started to toggle pausing.
    /// </summary>
    static InputAction.CallbackContext press(InputActionPhase phase) => new InputAction.CallbackContext(phase, 1);

    /// <summary>
    /// The menu panel is the first child of the menu object, and its active flag shows whether the
    /// menu is open.
    /// </summary>
    static GameObject panel(PauseMenu m) => m.transform.GetChild(0).gameObject;

    static float mixerDb(AudioMixer mixer = null)
    {
        (mixer ?? Scenes.mixer).GetFloat("volume", out float db);
        // Reads the "volume" parameter in decibels, from the music mixer unless another mixer is
        // given.
        return db;
    }

    [Fact]
    public void pause_stops_time_holds_control_shows_menu_and_saves()
    {
        play();
        PauseMenu m = menu();
        // The slot 0 file does not exist before the pause; pausing writes it.
        string save = Path.Combine(Application.persistentDataPath, "save0.xml");
        Assert.False(player.controlDisabled);
        Assert.False(File.Exists(save));

        m.inputPause(press(InputActionPhase.Started));
        float t = Time.time;
        EngineHost.StepSeconds(1);
        Assert.Equal(0, Time.timeScale);
        // With timeScale at 0, Time.time does not advance across a stepped second.
        Assert.Equal(t, Time.time);
        Assert.True(player.controlDisabled);
        Assert.True(panel(m).activeSelf);
        Assert.Equal(1, panel(m).GetComponent<CanvasGroup>().alpha);
        Assert.True(File.Exists(save));

        // Only the started phase toggles.
        m.inputPause(press(InputActionPhase.Performed));
        Assert.Equal(0, Time.timeScale);
        m.inputPause(press(InputActionPhase.Canceled));
        Assert.Equal(0, Time.timeScale);

        m.resume();
        EngineHost.StepSeconds(1);
        Assert.Equal(1, Time.timeScale);
        Assert.False(player.controlDisabled);
        Assert.False(panel(m).activeSelf);
    }

    [Fact]
    public void pause_ignored_on_title_and_while_main_menu_exists_and_keeps_control_state()
    {
        boot();
        // On the title screen the pause menu ignores a press: timeScale stays 1 and its panel
        // stays hidden.
        menu().inputPause(press(InputActionPhase.Started));
        EngineHost.Step();
        Assert.Equal(1, Time.timeScale);
        Assert.False(panel(menu()).activeSelf);

        // Without the main menu the title menu still ignores pausing.
        Object.Destroy(GameObject.Find("MainMenu"));
        // Destroy takes effect at the end of a frame, so a step is needed before the main menu is
        // actually gone.
        EngineHost.Step();
        menu("TitleMenu").inputPause(press(InputActionPhase.Started));
        Assert.Equal(1, Time.timeScale);

        // Control is still off as the boot left it: unpausing must not hand it back.
        Assert.True(player.controlDisabled);
        // Once the main menu is gone the pause menu toggles again, and unpausing leaves control
        // off.
        menu().inputPause(press(InputActionPhase.Started));
        EngineHost.Step();
        Assert.Equal(0, Time.timeScale);
        menu().inputPause(press(InputActionPhase.Started));
        EngineHost.Step();
        Assert.Equal(1, Time.timeScale);
        Assert.True(player.controlDisabled);
    }

    [Fact]
    public void settings_apply_to_screen_quality_cameras_meshes_and_player()
    {
        boot();
        PauseMenu m = menu();
        field<Toggle>(m, "fullscreenSelect").isOn = false;
        m.changeFullscreen();
        Assert.False(Screen.fullScreen);
        m.vSync(false);
        // vSync off selects quality level 0 and on selects level 1.
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        m.vSync(true);
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        // Entry 2 of the reversed list is the smallest mode.
        field<Dropdown>(m, "resSelect").value = 2;
        MeshControl mc = find<MeshControl>("1");
        // screenWidth is set to 1 first, so the later check proves that changeRes recomputed it.
        mc.screenWidth = 1;
        m.changeRes();
        EngineHost.Step(10);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        foreach (RenderTexture r in Scenes.renders)
        {
            Assert.Equal(1280, r.width);
            Assert.Equal(720, r.height);
            Assert.True(r.IsCreated());
        }
        // The mesh width is recomputed as 5 × width/height: 5 × 1280/720 ≈ 8.889.
        Assert.Equal(5 * 1280 / 720f, mc.screenWidth, 3);

        m.lightingSettings(0);
        Assert.Equal(0, PlayerPrefs.GetInt("LightQuality"));
        GameObject[] cams = GameObject.FindGameObjectsWithTag("Cameras");
        Assert.Equal(2, cams.Length);
        // Lighting level 0 is stored in PlayerPrefs and applied as renderer index 0 on both
        // cameras.
        Assert.All(cams, c => Assert.Equal(0, c.GetComponent<UniversalAdditionalCameraData>().rendererIndex));

        m.fasterHand(true);
        Assert.Equal(1, PlayerPrefs.GetInt("FasterHand"));
        // The faster-hand option doubles the player's speed from 1 to 2 and stores 1 in
        // PlayerPrefs.
        Assert.Equal(2f, field<float>(player, "speed"));
        m.fasterHand(false);
        Assert.Equal(1f, field<float>(player, "speed"));

        m.quit();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void settings_menu_shows_current_state_with_resolutions_reversed()
    {
        // The screen mode, quality level and faster-hand preference are set before the boot, so
        // the menu has to pick them up when it is built.
        Screen.SetResolution(1280, 720, false);
        QualitySettings.SetQualityLevel(0);
        PlayerPrefs.SetInt("FasterHand", 1);
        boot();
        // The title menu reads the screen first; its changeRes maps the selection back to the same mode.
        PauseMenu m = menu("TitleMenu");
        Dropdown res = field<Dropdown>(m, "resSelect");
        // Options are listed from the largest mode to the smallest, so the current 1280×720 mode
        // is entry 2.
        Assert.Equal(new[] { "1920x1080 60hz", "1600x900 60hz", "1280x720 60hz" }, res.options.Select(o => o.text));
        Assert.Equal(2, res.value);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Scenes.renders[2].height);
        Assert.False(field<Toggle>(m, "fullscreenSelect").isOn);
        Assert.False(field<Toggle>(m, "vsyncSelect").isOn);
        Assert.True(field<Toggle>(m, "fasterHandSelect").isOn);
        Assert.Equal(1, field<Dropdown>(m, "lightSelect").value);
        Assert.Equal(2f, field<float>(player, "speed"));

        // Changed on the title menu, they show on the pause menu in play.
        field<Toggle>(m, "fullscreenSelect").isOn = true;
        m.changeFullscreen();
        m.vSync(true);
        m.fasterHand(false);
        m.resume();
        // Nine seconds plays through the intro, as play() does, before the in-game menu is paused.
        EngineHost.StepSeconds(9);
        menu().inputPause(press(InputActionPhase.Started));
        Assert.True(field<Toggle>(menu(), "fullscreenSelect").isOn);
        Assert.True(field<Toggle>(menu(), "vsyncSelect").isOn);
        Assert.False(field<Toggle>(menu(), "fasterHandSelect").isOn);
    }

    [Theory]
    [InlineData("Intro_0", true)]
    [InlineData("EndZ", false)]
    [InlineData("EndZ_Alt", false)]
    public void restart_unpauses_and_respawns_except_on_endz(string level, bool restarts)
    {
        play();
        // The level is changed after the intro, so only this saved level decides whether restart
        // acts.
        saveManager.setLevel(level);
        PauseMenu m = menu();
        m.inputPause(press(InputActionPhase.Started));
        EngineHost.Step();
        Vector2 spawn = field<Vector2>(player, "respawnPoint");
        player.transform.position = new Vector3(3, 90, 0);

        m.restart();
        EngineHost.StepSeconds(2);
        // On Intro_0, restart unpauses and respawns the player. On EndZ and EndZ_Alt nothing
        // changes: the game stays paused and the player stays at (3, 90).
        Assert.Equal(restarts ? 1 : 0, Time.timeScale);
        Assert.Equal(restarts ? spawn : new Vector2(3, 90), (Vector2)player.transform.position);
    }

    [Fact]
    public void submenus_open_and_close_with_background_widening_by_depth()
    {
        play();
        PauseMenu m = menu();
        m.inputPause(press(InputActionPhase.Started));
        GameObject[] l1 = field<GameObject[]>(m, "subMenusL1"), l2 = field<GameObject[]>(m, "subMenusL2");
        Transform bg = field<RectTransform>(m, "background");
        // Waits one second and then compares the background's x position and scale to two decimal
        // places.
        void check(float x, float scale)
        {
            EngineHost.StepSeconds(1);
            Assert.Equal(x, bg.localPosition.x, 2);
            Assert.Equal(scale, bg.localScale.x, 2);
        }

        m.openSubMenu(0);
        // Each level of depth moves the background 256 to the left and adds 2 to its scale: depth
        // 0 is (704, 2), depth 1 is (448, 4) and depth 2 is (192, 6).
        check(448, 4);
        Assert.True(l1[0].activeSelf);
        Assert.Equal(1, l1[0].GetComponent<CanvasGroup>().alpha);
        m.openSubMenuL2(1);
        check(192, 6);
        Assert.True(l2[1].activeSelf);
        m.closeMenu(2);
        check(448, 4);
        Assert.False(l2[1].activeSelf);
        Assert.True(l1[0].activeSelf);
        m.closeMenu(1);
        check(704, 2);
        Assert.False(l1[0].activeSelf);

        // Unpausing from depth 2 leaves the background at depth 0 for the next pause.
        m.openSubMenu(0);
        // Depth 2 is opened so that the unpause happens from the deepest level.
        m.openSubMenuL2(0);
        check(192, 6);
        m.inputPause(press(InputActionPhase.Started));
        EngineHost.StepSeconds(1);
        m.inputPause(press(InputActionPhase.Started));
        check(704, 2);
    }

    [Fact]
    public void submenu_buttons_toggle_switch_and_close_deeper_levels()
    {
        boot();
        PauseMenu m = menu("TitleMenu");
        GameObject[] l1 = field<GameObject[]>(m, "subMenusL1"), l2 = field<GameObject[]>(m, "subMenusL2");
        void step() => EngineHost.StepSeconds(1);

        // Clicking the open submenu closes it.
        m.openSubMenu(0);
        // Each click is followed by a second of stepping, so that any fade can finish before the
        // next check.
        step();
        m.openSubMenu(0);
        step();
        Assert.False(l1[0].activeSelf);

        // Another first-level submenu replaces the open one and closes the second level.
        m.openSubMenu(0);
        // A second-level submenu is opened under submenu 0, so the switch below has a deeper level
        // to close.
        m.openSubMenuL2(0);
        step();
        m.openSubMenu(1);
        step();
        Assert.False(l1[0].activeSelf);
        Assert.True(l1[1].activeSelf);
        Assert.False(l2[0].activeSelf);

        // Second-level submenu 2 stays open when clicked again; others toggle.
        m.openSubMenuL2(2);
        // Clicking second-level submenu 2 twice leaves it open; clicking submenu 1 closes 2 and
        // toggles itself.
        step();
        m.openSubMenuL2(2);
        step();
        Assert.True(l2[2].activeSelf);
        m.openSubMenuL2(1);
        step();
        Assert.False(l2[2].activeSelf);
        m.openSubMenuL2(1);
        step();
        Assert.False(l2[1].activeSelf);
    }

    [Fact]
    public void volume_slider_restores_saved_value_and_applies_changes_in_decibels()
    {
        PlayerPrefs.SetFloat("MusicVolume", 0.25f);
        PlayerPrefs.SetFloat("SFXVolume", 0.1f);
        boot();
        // Applied at boot, each on its own mixer.
        Assert.Equal(-12.041f, mixerDb(), 2);
        Assert.Equal(-20f, mixerDb(Scenes.sfxMixer), 2);
        PauseMenu m = menu("TitleMenu");
        m.openSubMenu(0);
        m.openSubMenuL2(1);
        EngineHost.StepSeconds(1);
        Slider music = GameObject.Find("MusicVolume").GetComponent<Slider>();
        Assert.Equal(0.25f, music.value);
        Assert.Equal(-12.041f, mixerDb(), 2);

        // The slider change reaches the mixer and PlayerPrefs after one step: 0.1 gives -20 dB.
        music.value = 0.1f;
        EngineHost.Step();
        Assert.Equal(-20f, mixerDb(), 2);
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("MusicVolume"));

        // The pause menu's slider, hidden since boot, shows the title's value in play and keeps it.
        m.resume();
        EngineHost.StepSeconds(9);
        PauseMenu p = menu();
        p.inputPause(press(InputActionPhase.Started));
        p.openSubMenu(0);
        p.openSubMenuL2(1);
        EngineHost.Step();
        // The pause menu's slider is found through its Volume component, because the title menu
        // also has a MusicVolume object.
        Assert.Equal(0.1f, p.GetComponentInChildren<Volume>().GetComponent<Slider>().value);
        Assert.Equal(-20f, mixerDb(), 2);
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("MusicVolume"));
    }

    [Fact]
    public void volume_slider_without_saved_value_starts_at_initial_value()
    {
        boot();
        menu("TitleMenu").openSubMenu(0);
        menu("TitleMenu").openSubMenuL2(1);
        EngineHost.StepSeconds(1);
        // With no saved values, both sliders start at 0.5 and write 0.5 to PlayerPrefs, including
        // the music slider, which is never touched here.
        Assert.Equal(0.5f, GameObject.Find("SFXVolume").GetComponent<Slider>().value);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
        // 20 × log10(0.5) ≈ -6.021 dB.
        Assert.Equal(-6.021f, mixerDb(), 2);
    }
}
