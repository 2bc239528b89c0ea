/*
 * Runs the ending when the player first enters this trigger. It switches to music set 3, takes
 * away control, stops the player and destroys the camera scroller. It then starts credits, which
 * stops level scrolling and plays a DOTween sequence that pans and zooms the camera. The music
 * fades at 9 s. When the sequence completes, every object except Steamworks is destroyed,
 * HandMovement.level is reset and Credits loads.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class end_trigger : MonoBehaviour
{
    [SerializeField]
    private Transform cam;

    [SerializeField]
    private GameObject camScroller;

    private levelData ld;

    // Start is called before the first frame update
    void Start()
    {
        ld = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
    }


    private MusicManager ms;

    bool isDone = false;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // isDone makes the ending run only once per trigger.
            if (isDone)
                return;
            ms = GameObject.FindGameObjectWithTag("MusicManager").GetComponent<MusicManager>();

            ms.nextSet(3);
            isDone = true;

            collision.gameObject.GetComponent<PlayerMovement>().controlDisabled = true;
            collision.gameObject.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            // Without the scroller, only the sequence below moves the camera.
            Destroy(camScroller);
            StartCoroutine(credits());
        }
    }

    IEnumerator credits()
    {
        yield return new WaitForEndOfFrame();
        ld.disableScroll = true;

        Sequence mySequence = DOTween.Sequence();

        // The x pan runs from 0 to 15 s.
        mySequence.Append(cam.DOMoveX(300, 15));
        // The y move runs from 4 to 14 s.
        mySequence.Insert(4,cam.DOMoveY(100, 10));
        // Join starts the zoom with the last inserted tween, so it runs from 4 to 9 s, ending just
        // as the music fade starts.
        mySequence.Join(cam.GetComponent<Camera>().DOOrthoSize(10, 5));

        mySequence.Play();
        yield return new WaitForSeconds(9);
        ms.fadeAllMusic();
        yield return mySequence.WaitForCompletion();
        // FindObjectsOfType also returns objects kept with DontDestroyOnLoad, so this clears them
        // all before Credits loads, except Steamworks.
        GameObject[] objects = FindObjectsOfType<GameObject>();
        for(int i=0;i< objects.Length; i++)
        {
            if (objects[i].name != "Steamworks")
                Destroy(objects[i]);
        }
        HandMovement.level = 1;
        SceneManager.LoadScene("Credits",LoadSceneMode.Single);
    }
}
