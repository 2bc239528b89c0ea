/*
 * Runs the pause and options menu. Pausing freezes time, takes control from the player and saves
 * progress; unpausing restores both and fades the panel out. Submenus sit in two levels, tracked
 * by subMenuNumber and subMenuLevel. Opening or closing them fades panels through fadeMenu and
 * resizes the background through updateImage. Options write straight to Screen, QualitySettings
 * and PlayerPrefs. A resolution change runs as a coroutine that waits for the GlobalAssets scene,
 * then rebuilds camera render textures and after that mesh aspects. With isNewGame set the menu
 * acts as a title screen: pause does nothing, Start waits for GlobalAssets, and resume starts play
 * instead of unpausing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class PauseMenu : MonoBehaviour
{
    private bool paused;
    /// <summary>
    /// Index 0 holds the last opened first-level submenu and index 1 the last opened second-level
    /// one; closeMenu and the open methods fade whichever panel these point at.
    /// </summary>
    private int[] subMenuNumber = new int[2];
    public bool isNewGame;
    private PlayerMovement player;
    /// <summary>
    /// The player's controlDisabled value at pause time, put back on unpause so a player whose
    /// control was already off stays without it.
    /// </summary>
    private bool controlDisabledBeforePause;
    /// <summary>
    /// Number of open submenu levels, 0 to 2, from which updateImage sizes and places the
    /// background.
    /// </summary>
    private int subMenuLevel;
    
    [SerializeField] private GameObject[] subMenusL1;
    [SerializeField] private GameObject[] subMenusL2;

    private int selectedSave;

    [SerializeField] private Toggle fullscreenSelect;
    [SerializeField] private Toggle vsyncSelect;
    [SerializeField] private Toggle fasterHandSelect;

    [SerializeField] private Dropdown resSelect;
    [SerializeField] private Dropdown lightSelect;
    private List<string> resolutions;

    private CanvasGroup cg;


    [SerializeField] private RectTransform background;
    [SerializeField] private Text saveMenuText;
    [SerializeField] private Text saveMenuInfoText;
    [SerializeField] private Text saveLoadText;
    [SerializeField] private Text[] saveTexts;

    [SerializeField] private GameObject button_newgame;
    [SerializeField] private GameObject button_resumegame;

    Tween scaleTween;
    Tween moveTween;

    [SerializeField] private EventSystem es;
    [SerializeField] private GameObject firstSelected;

    private float value;

    void Start()
    {
        resSelect.ClearOptions();
        int currentRes = 0;
        resolutions = new List<string>();
        // The dropdown lists Screen.resolutions in reverse. With 5 entries, i = 4 becomes option 0
        // and i = 0 becomes option 4, so option = (Length-1) - i, and changeResEnum uses the same
        // formula to map back. When several refresh rates share the current size, the lowest i
        // matches last and its option is kept.
        for (int i = Screen.resolutions.Length-1; i >= 0; i--)
        {
            resolutions.Add(Screen.resolutions[i].width + "x" + Screen.resolutions[i].height + " " + Screen.resolutions[i].refreshRate + "hz");
            if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height) {
                currentRes = (Screen.resolutions.Length-1) - i;
            }
        }
        resSelect.AddOptions(resolutions);
        resSelect.value = currentRes;

        fullscreenSelect.isOn = Screen.fullScreen;
        // Quality level 1 is read as vsync on, matching what vSync sets.
        vsyncSelect.isOn = QualitySettings.GetQualityLevel() == 1;

        // Seeds defaults on first run so the reads below get 0 for FasterHand and 1 for
        // LightQuality.
        if (!PlayerPrefs.HasKey("FasterHand")) {
            PlayerPrefs.SetInt("FasterHand",0);
        }
        fasterHandSelect.isOn = PlayerPrefs.GetInt("FasterHand") == 1;

        if (!PlayerPrefs.HasKey("LightQuality")) {
            PlayerPrefs.SetInt("LightQuality",1);
        }
        lightSelect.value = PlayerPrefs.GetInt("LightQuality");

        // A title-screen menu defers setup to OnSceneLoaded. An in-game menu finds the player now,
        // hides itself and applies the dropdown resolution, which itself waits for GlobalAssets.
        if (isNewGame) {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else {
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
            closeMenu(0);
            changeRes();
        }

        for (int i = 0; i < subMenusL1.Length; i++) {
            subMenusL1[i].SetActive(false);
        }
        for (int i = 0; i < subMenusL2.Length; i++) {
            subMenusL2[i].SetActive(false);
        }

        // Child 0 is the menu panel; pause fades in its CanvasGroup and OnSceneLoaded makes it
        // interactable.
        cg = this.transform.GetChild(0).gameObject.GetComponent<CanvasGroup>();

        saveTexts[saveManager.getSaveNum()].text = "Slot " + (saveManager.getSaveNum()+1) + " (Current)";

        // New Game replaces Resume only on the title screen while the save still points at
        // Intro_0.
        if (isNewGame && saveManager.getLevel() == "Intro_0") {
            button_resumegame.SetActive(false);
            button_newgame.SetActive(true);
        }
        else {
            button_resumegame.SetActive(true);
            button_newgame.SetActive(false);
        }
    }

    /// <summary>
    /// Syncs the toggles with the current settings.
    /// </summary>
    private void OnEnable() {
        fullscreenSelect.isOn = Screen.fullScreen;
        vsyncSelect.isOn = QualitySettings.GetQualityLevel() == 1;
        fasterHandSelect.isOn = PlayerPrefs.GetInt("FasterHand") == 1;
    }

    public void changeFullscreen() {
        Screen.fullScreen = fullscreenSelect.isOn;
    }

    public void changeRes() {
        StartCoroutine( changeResEnum());
    }

    IEnumerator changeResEnum() {
        yield return new WaitUntil(() => SceneManager.GetSceneByName("GlobalAssets").isLoaded);
        // Inverts the reversed order built in Start: with 5 resolutions, option 0 picks
        // Screen.resolutions[4].
        int res = (Screen.resolutions.Length-1) - resSelect.value;

        Screen.SetResolution(Screen.resolutions[res].width, Screen.resolutions[res].height, Screen.fullScreen);
        // Gives the new resolution frames to take effect before cameras rebuild render textures at
        // that size. The same wait later separates that rebuild from the mesh update.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // No fixed update runs while paused at timeScale 0, so then it waits a frame instead.
        yield return Time.timeScale > 0 ? new WaitForFixedUpdate() : null;

        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Cameras")) {
            g.GetComponent<cameraController>().updateRenderTextures(Screen.resolutions[res].width, Screen.resolutions[res].height);
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return Time.timeScale > 0 ? new WaitForFixedUpdate() : null;
        // Objects tagged 1 and 2 refit their mesh aspect once the new render textures exist.
        GameObject.FindGameObjectWithTag("1").GetComponent<MeshControl>().updateMeshAspect();
        GameObject.FindGameObjectWithTag("2").GetComponent<MeshControl>().updateMeshAspect();
    }

    /// <summary>
    /// Acts only in the started phase, so one press toggles pause once rather than once per
    /// callback phase.
    /// </summary>
    public void inputPause(InputAction.CallbackContext context) {
        if (context.started) {
            pause();
        }
    }

    void pause()
    {
        if (isNewGame) {
            return;
        }
        // Pausing is blocked while any object named MainMenu exists.
        if (GameObject.Find("MainMenu") == null) {
            if (paused)
            {
                Cursor.visible = false;
                // Unpausing restores the saved control state and time scale, hides the panel
                // through closeMenu(0) and writes PlayerPrefs to disk.
                player.controlDisabled = controlDisabledBeforePause;
                Time.timeScale = 1;
                paused = false;
                closeMenu(0);
                PlayerPrefs.Save();
            }
            else
            {
                Cursor.visible = true;
                cg.DOFade(1, 0.5f);
                // Stored before being forced off, so unpausing puts back what was there.
                controlDisabledBeforePause = player.controlDisabled;
                player.controlDisabled = true;
                Time.timeScale = 0;
                paused = true;
                this.transform.GetChild(0).gameObject.SetActive(true);
                // Activating child 0 does not re-run this component's OnEnable, so it is called
                // here to refresh the toggles.
                OnEnable();
                saveManager.saveToXML();
                StartCoroutine(reselectFirst());
            }
        }
    }

    public void resume() {
        // On the title screen, Resume starts play. In Intro_0 the level's introScene runs start;
        // elsewhere the player regains control and respawn(false) is called. In game it just
        // unpauses.
        if (isNewGame) {
            closeMenu(0);
            PlayerMovement pm = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
            if (SceneManager.GetActiveScene().name == "Intro_0") {
                GameObject.FindGameObjectWithTag("LevelData").GetComponent<introScene>().start();
            }
            else {
                pm.controlDisabled = false;
                pm.respawn(false);
            }
            Cursor.visible = false;
        }
        else {
            pause();
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        if (scene.name == "GlobalAssets") {
            // Setup runs once, on the first load of GlobalAssets, then the handler unsubscribes.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            cg.interactable = true;
            changeRes();
            
            if (isNewGame) {
                // The es field is replaced by the EventSystem found by name before the first
                // button is selected.
                es = GameObject.Find("EventSystem").GetComponent<EventSystem>();
                es.SetSelectedGameObject(firstSelected);
                Cursor.visible = true;
            }
        }
    }

    public void quit()
    {
        Application.Quit();
    }

    public void clearSaveData() {
        saveManager.deleteSave(selectedSave);
        // Deleting the current slot unpauses and reloads build scene 0 with that slot made
        // current. Deleting another slot only refreshes the labels.
        if (selectedSave == saveManager.getSaveNum()) {
            pause();
            saveManager.changeCurrentSave(selectedSave);
            SceneManager.LoadScene(0,LoadSceneMode.Single);
        }
        else {
            saveTexts[saveManager.getSaveNum()].text = "Slot " + (saveManager.getSaveNum()+1) + " (Current)";
            setSelectedSave(selectedSave);
        }
    }

    public void changeSave()
    {
        // Unpauses first, so time scale and control are restored and PlayerPrefs saved before the
        // save changes.
        pause();
        saveManager.changeCurrentSave(selectedSave);
    }

    public void changeSave(int saveNum)
    {
        pause();
        saveManager.changeCurrentSave(saveNum);
    }

    public void openSubMenu(int subMenu) {
        // Any open second-level panel is closed first. Clicking a first-level entry whose panel is
        // open then closes it; otherwise the previous first-level panel fades out and this one
        // fades in.
        closeMenu(2);
        CanvasGroup cg = subMenusL1[subMenu].GetComponent<CanvasGroup>();
        if (subMenusL1[subMenu].activeSelf) {
            closeMenu(1);
        }
        else {
            if (subMenuNumber[0] != subMenu) {
                StartCoroutine(fadeMenu(subMenusL1[subMenuNumber[0]]));
            }
            subMenuLevel = 1;
            subMenuNumber[0] = subMenu;
            subMenusL1[subMenu].SetActive(true);
            cg.DOFade(1,0.25f);
            updateImage();
        }
    }

    public void openSubMenuL2(int subMenu) {
        CanvasGroup cg = subMenusL2[subMenu].GetComponent<CanvasGroup>();
        // Entry 2 never toggles closed; clicking it again reruns the open path.
        if (subMenusL2[subMenu].activeSelf && subMenu != 2) {
            closeMenu(2);
        }
        else { 
            if (subMenuNumber[1] != subMenu) {
                StartCoroutine(fadeMenu(subMenusL2[subMenuNumber[1]]));
            }
            subMenuLevel = 2;
            subMenuNumber[1] = subMenu;
            subMenusL2[subMenu].SetActive(true);
            cg.DOFade(1, 0.25f);
            updateImage();
        }
    }

    void updateImage() {
        // The background follows the open level: level 0 gives scale 2 at x 704, level 1 scale 4
        // at x 448, and level 2 scale 6 at x 192.
        scaleTween = background.DOScaleX((subMenuLevel+1)*2,0.5f);
        moveTween = background.DOLocalMoveX((subMenuLevel+1)*-256+960,0.5f);
    }

    /// <summary>
    /// Kills the background tweens before its first yield, so callers start fadeMenu before
    /// updateImage to keep the new tweens running. The panel is deactivated only after the fade
    /// plus two frames. With killStartupScene set, the Startup scene is unloaded after that.
    /// </summary>
    IEnumerator fadeMenu(GameObject menuToFade, bool killStartupScene = false) {
        CanvasGroup cg = menuToFade.GetComponent<CanvasGroup>();
        scaleTween.Kill();
        moveTween.Kill();
        yield return cg.DOFade(0, 0.25f).WaitForCompletion();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        menuToFade.SetActive(false);
        if (killStartupScene) {
            SceneManager.UnloadSceneAsync("Startup");
        }
    }

    /// <summary>
    /// Levels fall through: 2 closes the second-level panel, 1 also closes the first-level one, and
    /// 0 also hides the whole menu, unloading Startup when isNewGame is set.
    /// </summary>
    public void closeMenu(int menuLevel) {
        if (menuLevel <= 2) {
            StartCoroutine(fadeMenu(subMenusL2[subMenuNumber[1]]));
            subMenuLevel = 1;
            updateImage();
        }
        if (menuLevel <= 1) {
            StartCoroutine(fadeMenu(subMenusL1[subMenuNumber[0]]));
            subMenuLevel = 0;
            updateImage();
        }
        if (menuLevel <= 0) {
            StartCoroutine(fadeMenu(this.transform.GetChild(0).gameObject, isNewGame));
            updateImage();
            
        }
    }

    public void setSelectedSave(int s) {
        selectedSave = s;
        if (saveManager.getSaveData(s).DLC) {
            saveMenuInfoText.text = "Multiplied";
        }
        else {
            saveMenuInfoText.text = "Main game";
        }
        saveMenuText.text = "Slot " + (s+1);
        
        // The current slot always shows Load. Other slots show New Game and Empty when isSaveEmpty
        // holds, overriding the Multiplied or Main game label.
        if (s == saveManager.getSaveNum()) {
            saveMenuText.text += " (Current Slot)";
            saveLoadText.text = "Load";
        }
        else {
            if (saveManager.isSaveEmpty(s)) {
                saveLoadText.text = "New Game";
                saveMenuInfoText.text = "Empty";
            }
            else {
                saveLoadText.text = "Load";
            }
        }
    }

    public void vSync(bool set) {
        QualitySettings.SetQualityLevel(set ? 1 : 0);
    }

    public void lightingSettings(int value) {
        // The value is stored and also used as the renderer index on every camera tagged Cameras,
        // so option order follows the renderer list.
        PlayerPrefs.SetInt("LightQuality",value);
        foreach (GameObject o in GameObject.FindGameObjectsWithTag("Cameras")) {
            o.GetComponent<UnityEngine.Rendering.Universal.UniversalAdditionalCameraData>().SetRenderer(value);
        }
    }

    public void startDLC() {
        // Points the current save at DLC_hub with music set and part reset to 0, writes it to XML
        // and reloads that slot before unpausing.
        saveManager.setDLC(true);
        saveManager.setMusicSet(0);
        saveManager.setMusicSetPart(0);
        saveManager.setLevel("DLC_hub");
        saveManager.saveToXML();
        saveManager.changeCurrentSave(saveManager.getSaveNum());
        pause();
    }

    public void restart() {
        // Skipped when no player exists or the saved level is EndZ or EndZ_Alt.
        if (GameObject.FindGameObjectWithTag("Player") == null || saveManager.getLevel()=="EndZ" || saveManager.getLevel()=="EndZ_Alt") {
            return;
        }
        pause();
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().respawn(true);
    }

    public void fasterHand(bool set) {
        // With no player the setting is not stored at all; otherwise 0 or 1 is saved and the
        // player's resetSpeed is called.
        if (GameObject.FindGameObjectWithTag("Player") == null) {
            return;
        }
        PlayerPrefs.SetInt("FasterHand",set ? 1 : 0);
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().resetSpeed();
    }

    private IEnumerator reselectFirst() {
        // Selects the element below firstSelected, then firstSelected after the frame ends, so the
        // selection changes onto it even if it was already selected.
        firstSelected.GetComponent<Button>().FindSelectableOnDown().Select();
        yield return new WaitForEndOfFrame();
        firstSelected.GetComponent<Button>().Select();
    }
}
