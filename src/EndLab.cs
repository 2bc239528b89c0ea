/*
 * Starts the end-lab transition the first time the player enters this trigger. It keeps this
 * object alive across scene loads, covers the screen with the fade sprite, silences the machine
 * sound and loads the Loading scene while listening for sceneLoaded. When Loading is up, it asks
 * the camera's SceneLoader for End_1. When End_1 is up, endLab unsubscribes, saves progress, fades
 * the sprite out, respawns the player and crossfades the music, then destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class EndLab : MonoBehaviour
{
    private SpriteRenderer fadeSprite;

    /// <summary>
    /// Blocks repeat entries, which would otherwise subscribe the handler twice and load the scenes
    /// again.
    /// </summary>
    private bool isTriggered;

    private string sceneToLoad = "End_1";
    // Start is called before the first frame update
    void Start()
    {
        fadeSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        // The music manager is cached here, before the scene changes.
        music = GameObject.FindGameObjectWithTag("MusicManager");
    }

    GameObject music;

    [SerializeField]
    private AudioSource machineSound;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (isTriggered)
                return;
            isTriggered = true;
            // This keeps the object, its handler and its coroutine alive through both scene loads.
            DontDestroyOnLoad(gameObject);
            fadeSprite.color = new Color(1,1,1,1);
            machineSound.volume = 0;
            transform.GetChild(6).gameObject.SetActive(false);

            //scene loaders
            SceneManager.sceneLoaded +=OnSceneLoaded;
            SceneManager.LoadScene("Loading");
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Loading")
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SceneLoader>().loadScene(sceneToLoad);
        else if (scene.name == sceneToLoad)
            StartCoroutine(endLab());
    }

    IEnumerator endLab()
    {
        // Unsubscribing first stops any later scene load from restarting this sequence.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        yield return new WaitForSeconds(0.5f);

        saveManager.setLevel(sceneToLoad);
        saveManager.setMusicSet(4);
        saveManager.setMusicSetPart(0);
        saveManager.saveToXML();

        fadeSprite.DOFade(0, 5);
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().respawn(true);


        yield return new WaitForSeconds(5);
        int currentSource = music.GetComponent<MusicManager>().currentSource;
        // Picks the source one past currentSource among the attached AudioSources (currentSource 2
        // fades in index 3) and fades index 0 out.
        music.GetComponents<AudioSource>()[currentSource+1].DOFade(1,3);
        music.GetComponents<AudioSource>()[0].DOFade(0,3);
        yield return new WaitForSeconds(4);
        Destroy(this.gameObject);
    }

}
