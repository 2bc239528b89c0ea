/*
 * Boots into the saved level. It loads that scene and GlobalAssets additively and makes the saved
 * scene active. Once GlobalAssets finishes, it prepares the player, level data and cameras, fades
 * out a black overlay and destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class startup : MonoBehaviour
{
    private string savedScene;
    public GameObject blackfade;

    protected Steamworks.Callback<Steamworks.UserStatsReceived_t> m_userStatsReceived;

    private void Start()
    {
        savedScene = saveManager.getLevel();

        // Two specific saved levels pick a different music set part before loading.
        if (saveManager.getLevel() == "Lab_Final")
            saveManager.setMusicSetPart(1);
        else if (saveManager.getLevel() == "EndZ") saveManager.setMusicSetPart(2);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadSceneAsync(savedScene, LoadSceneMode.Additive);
        SceneManager.LoadSceneAsync("GlobalAssets", LoadSceneMode.Additive).completed +=
            onCompleted;
    }

    private void onCompleted(AsyncOperation op)
    {
        // Player control is switched off here, and nothing in this class turns it back on.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().controlDisabled = true;
        GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>().getScrollObjects();
        foreach (var cameras in GameObject.FindGameObjectsWithTag("Cameras"))
            cameras.BroadcastMessage("updateCameras");

        fade();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Only the saved level becomes active; the handler detaches on its first call, whatever
        // scene it received.
        if (scene.name == savedScene) SceneManager.SetActiveScene(scene);
    }

    //When the scene has been loaded - start fadein
    private void fade()
    {
        blackfade.GetComponent<CanvasGroup>().DOFade(0, 2f);
        //Unsubscribe from this event
        SceneManager.sceneLoaded -= OnSceneLoaded;
        Destroy(gameObject);
    }
}
