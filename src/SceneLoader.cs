/*
 * Swaps in the requested scene and loads GlobalAssets on top of it, both asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public void loadScene(string sceneToLoad)
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);
        SceneManager.LoadSceneAsync("GlobalAssets", LoadSceneMode.Additive);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Detaches after the first loaded scene, so it runs once per call.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
