/*
 * A door that, when the player touches it, freezes the player, writes save progress, shrinks a
 * circular fade on its sprite material, moves itself out of the scene and into the "Loading"
 * scene, and has the SceneLoader there load sceneToLoad. After that scene loads it fades back in
 * and destroys itself. Start finds the levelData for the door's own scene. It removes the door
 * when hub progress marks it visited, and greys it out when earlier hub entries are incomplete. A
 * lastDoor appears only once hub entries 0 and 1 are set. Using it clears both entries and runs a
 * camera and music transition instead of the fade. OnSceneLoaded is subscribed just before loading
 * and unsubscribed once the target scene arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Door : MonoBehaviour
{
    /// <summary>
    /// When true, touching the door saves sceneToLoad as the level and, in hub or DLC cases, marks
    /// doorNum visited. When false, ld.nextScene is saved instead.
    /// </summary>
    [SerializeField]
    private bool saveType = true;
    /// <summary>
    /// Index into saveManager hub progress. A negative value skips the DLC door logic in Start and
    /// OnCollisionEnter2D.
    /// </summary>
    [SerializeField]
    private int doorNum;
    public string sceneToLoad;
    public bool lastDoor; //set for the one door in the third level of hub
    private Material fadeMat;
    private GameObject finalDoor;
    private levelData ld;

    //for the DLC hub only
    [SerializeField]
    private int doorReq;

    // Start is called before the first frame update
    void Start()
    {
        //finding the levelData associated with this door
        for (int i = 0; i < GameObject.FindGameObjectsWithTag("LevelData").Length; i++)
        {
            // Scenes are compared so that the first LevelData belonging to this door's own scene
            // is taken. If none matches, ld stays null.
            if (GameObject.FindGameObjectsWithTag("LevelData")[i].scene == gameObject.scene)
            {
                ld = GameObject.FindGameObjectsWithTag("LevelData")[i].GetComponent<levelData>();
                break;
            }
        }

        if (saveManager.getDLC() && doorNum >= 0) //DLC hub door stuff
        {
            if (saveManager.getHubProgress(doorNum)) //delete the door if already visited
            {
                // Destroy only takes effect at the end of the frame, so the rest of Start still
                // runs for this door.
                Destroy(gameObject);
            }

            if (doorReq > -1) //if there is a requirement, look through and check if chckpoints are completed
            {
                bool requirementsMet = true;
                // Walks the entries from doorReq down to 0, and every one must be visited. For
                // example, doorReq 2 needs progress 2, 1 and 0. The first false entry stops the
                // loop.
                for (int i = doorReq; i >= 0; i--)
                {
                    if (saveManager.getHubProgress(i))
                    {
                        continue;
                    }
                    else
                    {
                        requirementsMet = false;
                        break;
                    }
                }

                if (!requirementsMet) //if some prereq is not filled
                {
                    disable();
                }
            }
        }

        if (lastDoor)
        {
            StartCoroutine(enableFinalDoor());
        }
        else if (ld.isHub && saveManager.getHubProgress(doorNum))
        {
            //normal hub area destroy door if already visited
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Dims the mesh at child 1 / child 0 to 0.25 opacity and turns off collisionControl and the
    /// first two PolygonCollider2D components, so the object needs at least two of them.
    /// </summary>
    private void disable()
    {
        transform.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.SetFloat("_opacity", 0.25f);
        GetComponent<collisionControl>().enabled = false;
        GetComponents<PolygonCollider2D>()[0].enabled = false;
        GetComponents<PolygonCollider2D>()[1].enabled = false;
    }

    public IEnumerator enableFinalDoor()
    {
        yield return new WaitForEndOfFrame();
        if (saveManager.getHubProgress(0) && saveManager.getHubProgress(1))
        {
            gameObject.SetActive(true);
            // Slides down to local Y -3 over 3 seconds. The BoxCollider2D is enabled only after
            // the same 3 seconds, so the door can't be entered mid-slide.
            transform.DOLocalMoveY(-3f, 3f, snapping: false);
            yield return new WaitForSeconds(3f);
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Unity still sends collision messages to a disabled component, so this check is what
        // keeps a disabled Door inert.
        if (!enabled)
        {
            return;
        }
        if (collision.gameObject.CompareTag("Player"))
        {
            GameObject g = collision.gameObject;
            g.GetComponent<PlayerMovement>().controlDisabled = true;
            g.GetComponent<Rigidbody2D>().isKinematic = true;
            g.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            g.transform.GetChild(0).GetComponent<Animator>().SetTrigger("reachGoal");
            g.transform.GetChild(1).GetComponent<Animator>().SetTrigger("reachGoal");

            // Cached here because both loadNewArea and loadedNewArea animate _CircleSize on this
            // material.
            fadeMat = transform.GetChild(0).GetComponent<SpriteRenderer>().material;

            if (!lastDoor)
            {
                if (saveType)
                {
                    // Hub progress is written only in a hub level or for a numbered DLC door. The
                    // scene saved here is the one OnSceneLoaded loads.
                    if (ld.isHub || (saveManager.getDLC() && doorNum >= 0))
                    {
                        saveManager.setHubProgress(doorNum, true);
                    }
                    saveManager.setLevel(this.sceneToLoad);
                }
                else //if no save type, grab the next level associated with the levelData of the current level
                {
                    // The saved level comes from levelData, while the load itself still uses
                    // sceneToLoad.
                    saveManager.setLevel(ld.nextScene);
                }
                StartCoroutine(loadNewArea());
            }
            else
            {
                // These are the two entries enableFinalDoor checks, so clearing them hides the
                // final door again afterwards.
                saveManager.setHubProgress(0, false);
                saveManager.setHubProgress(1, false);
                saveManager.setLevel(this.sceneToLoad);
                StartCoroutine(loadNewAreaSpecial());
            }
        }
    }

    private IEnumerator loadNewArea()
    {
        float fadeTime = Time.time;
        float endFadeTime = Time.time + 1f;

        while (Time.time < endFadeTime)
        {
            // Runs _CircleSize from 1 down to 0 over one second. At 0.25 s it is -(0.25/1)+1 =
            // 0.75. The loop can exit just short of 0, so 0 is set explicitly afterwards.
            fadeMat.SetFloat("_CircleSize", -((Time.time - fadeTime) / (endFadeTime - fadeTime)) + 1f);
            yield return new WaitForEndOfFrame();
        }

        fadeMat.SetFloat("_CircleSize", 0f);
        yield return new WaitForEndOfFrame();

        // DontDestroyOnLoad works only on root objects. Keeping the door alive lets this
        // coroutine's handler and loadedNewArea run in the next scenes.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);

        if(saveManager.getDLC())
        {
            HandMovement.level = 2;
        }

        // Subscribing before LoadScene makes sure the "Loading" scene's own load event is caught.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene("Loading");
    }

    private IEnumerator loadNewAreaSpecial()
    {
        GameObject g = GameObject.FindGameObjectWithTag("MusicManager");
        int currentSource = g.GetComponent<MusicManager>().currentSource;
        // Disabling the collider blocks a second entry. The camera rises to y 126 over 4 seconds
        // while the current music source and source 0 fade to silence over 3 seconds.
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        GameObject.FindGameObjectWithTag("Cameras").GetComponent<cameraController>().transform.DOMoveY(126f, 4f, snapping: false);
        g.GetComponents<AudioSource>()[currentSource + 1].DOFade(0f, 3f);
        g.GetComponents<AudioSource>()[0].DOFade(0f, 3f);

        yield return new WaitForSeconds(4f);

        transform.parent = null;
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene("Loading");
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Two stages: the "Loading" scene triggers the real load of sceneToLoad, and the arrival
        // of sceneToLoad finishes the transition. Other scene names are ignored.
        if(scene.name == "Loading")
        {
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SceneLoader>().loadScene(sceneToLoad);
        }
        else if(scene.name == sceneToLoad)
        {
            StartCoroutine(loadedNewArea());
        }
    }

    IEnumerator loadedNewArea()
    {
        // Unsubscribing first stops later scene loads from running this again. The realtime wait
        // still passes while timeScale is 0.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        yield return new WaitForSecondsRealtime(.5f);

        if(Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }

        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().respawn(false);
        transform.GetChild(1).gameObject.SetActive(false);

        if (!lastDoor)
        {
            // Mirror of the fade-out: _CircleSize goes from 0 up to 1 over one second, then is set
            // to 1.5.
            float fadeTime = Time.time;
            float endFadeTime = Time.time + 1f;

            while (Time.time < endFadeTime)
            {
                fadeMat.SetFloat("_CircleSize", ((Time.time - fadeTime) / (endFadeTime - fadeTime)));
                yield return new WaitForEndOfFrame();
            }

            fadeMat.SetFloat("_CircleSize", 1.5f);

            // If the new scene has a final-door container, its first child is activated and runs
            // its own enableFinalDoor. That coroutine lives on the other Door, so it outlives this
            // one.
            finalDoor = GameObject.FindGameObjectWithTag("DoorFinalContainer");
            if(finalDoor != null)
            {
                finalDoor.transform.GetChild(0).gameObject.SetActive(true);
                finalDoor = finalDoor.transform.GetChild(0).gameObject;
                finalDoor.GetComponent<Door>().StartCoroutine(finalDoor.GetComponent<Door>().enableFinalDoor());
            }
        }
        else
        {
            GameObject g = GameObject.FindGameObjectWithTag("MusicManager");
            int currentSource = g.GetComponent<MusicManager>().currentSource;
            // The current music source fades back in, source 0 fades out, and the door waits 4
            // seconds before it is removed.
            g.GetComponents<AudioSource>()[currentSource + 1].DOFade(1f, 3f);
            g.GetComponents<AudioSource>()[0].DOFade(0f, 3f);

            yield return new WaitForSeconds(4f);
        }

        // The door persisted across scene loads, so this is what removes it once the transition is
        // done.
        Destroy(gameObject);
    }
}
