/*
 * Plays the end-scene camera sequence. It resets the material and volume, switches to music set 4
 * and puts the material on the object tagged "1". It fades sr out, then zooms out and moves down
 * over 15 s. It animates the material's tiling and offset, blends the volume in, fades sr2 in,
 * then blends the volume out and sr back in. Last, it fades all music, destroys every object
 * except Steamworks, resets HandMovement.level and loads Credits.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class endCameraZoomOut : MonoBehaviour 
{
    [SerializeField]
    private Material mat;
    [SerializeField]
    private SpriteRenderer sr;
    [SerializeField]
    private SpriteRenderer sr2;

    [SerializeField]
    private UnityEngine.Rendering.Volume volume;
    // Start is called before the first frame update
    void Start()
    {
        // Start values are applied at once, since duration 0 tweens set the value immediately.
        volume.weight = 0;
        mat.DOTiling(new Vector2(1,1),0);
        mat.DOOffset(Vector2.zero, 0);
        StartCoroutine(endLab());
    }

    IEnumerator endLab()
    {
        yield return new WaitForEndOfFrame();
        GameObject.FindGameObjectWithTag("MusicManager").GetComponent<MusicManager>().nextSet(4);
        GameObject.FindGameObjectWithTag("1").GetComponent<MeshRenderer>().material= mat;
        yield return new WaitForSeconds(2);
        // Begin Transition
        sr.DOFade(0, 2);
        yield return new WaitForSeconds(4);
        Camera cam = GetComponent<Camera>();
        // The zoom and the downward move share the 15 s wait.
        cam.DOOrthoSize(64.2f, 15);
        transform.DOLocalMoveY(-82.17f, 15);
        yield return new WaitForSeconds(15);
        // fadeout / reset
        mat.DOTiling(new Vector2(10, 10), 10);
        mat.DOOffset(new Vector2(-5, -5), 10);
        yield return new WaitForSeconds(5);
        // DOTween.To with a getter and setter tweens the volume weight.
        DOTween.To(()=> volume.weight,x=> volume.weight=x, 1, 5);
        yield return new WaitForSeconds(2);
        sr2.DOFade(1, 3);
        yield return new WaitForSeconds(3);
        DOTween.To(() => volume.weight, x => volume.weight = x, 0, 2);
        sr.DOFade(1, 5);
        GameObject.FindGameObjectWithTag("MusicManager").GetComponent<MusicManager>().fadeAllMusic();
        yield return new WaitForSeconds(5);
        // FindObjectsOfType also returns objects kept with DontDestroyOnLoad, so this clears them
        // all before Credits loads, except Steamworks.
        GameObject[] objects = FindObjectsOfType<GameObject>();
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].name != "Steamworks")
                Destroy(objects[i]);
        }
        HandMovement.level = 1;
        SceneManager.LoadScene("Credits", LoadSceneMode.Single);
    }
}
