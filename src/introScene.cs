/*
 * Runs the intro cutscene. Unity doesn't call the lowercase start, so other code must invoke it.
 * It gathers the player, the first Cameras camera and the rift's two materials, sets dissolve to 3
 * and makes the second material transparent black. It freezes the player: no control or time,
 * kinematic, zero velocity, collider off. The coroutine zooms in, shows two tutorial texts, plays
 * the rift sound and dissolves the rift. It then reveals the second material, zooms out, restores
 * control and physics, registers OnSceneLoaded and moves the player. On the next scene load, the
 * handler moves the player up 40 and restores time control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class introScene : MonoBehaviour
{
    
    GameObject player;
    GameObject cam1;
    GameObject rift;
    Camera camCom;
    Material riftMat;
    Material riftMat2;
    public void start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        cam1 = GameObject.FindGameObjectsWithTag("Cameras")[0];
        camCom= cam1.GetComponent<Camera>();
        rift= GameObject.FindGameObjectWithTag("Fragment");
        // Renderer.material and materials return per-renderer instances, so these changes affect
        // only this rift.
        riftMat = rift.transform.GetChild(0).GetComponent<Renderer>().material;
        riftMat.EnableKeyword("_Dissolve");
        riftMat.SetFloat("_Dissolve", 3);
        riftMat2 = rift.transform.GetChild(0).GetComponent<Renderer>().materials[1];
        riftMat2.EnableKeyword("_BaseColor");
        riftMat2.SetColor("_BaseColor", new Color(0, 0, 0, 0));
        player.GetComponent<PlayerMovement>().controlDisabled = true;
        player.GetComponent<PlayerMovement>().timeDisabled = true;
        player.GetComponent<Rigidbody2D>().isKinematic = true;
        player.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        player.GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine(beginIntroCutscene());
    }

    IEnumerator beginIntroCutscene()
    {
        cam1.transform.DOLocalMoveY(0, 4);
        camCom.DOOrthoSize(2, 4);
        yield return new WaitForSeconds(4);
        var tutTexts = GameObject.FindGameObjectsWithTag("Tutorial");
        tutTexts[0].GetComponent<TutorialText>().show();
        tutTexts[1].GetComponent<TutorialText>().show();
        AudioSource riftsrc = rift.GetComponent<AudioSource>();
        riftsrc.Play();
        riftsrc.DOFade(1, 3);
        // Dissolve starts at 3 and drops by deltaTime each frame, so this takes about three
        // seconds; afterwards it is set to exactly 0.
        while (riftMat.GetFloat("_Dissolve")>0)
        {
            riftMat.SetFloat("_Dissolve", riftMat.GetFloat("_Dissolve") - Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        riftsrc.DOFade(0, 2);
        riftMat.SetFloat("_Dissolve", 0);
        rift.transform.DOLocalMoveY(-2, 2);
        yield return new WaitForSeconds(1);
        riftMat2.SetColor("_BaseColor", Color.white);

        camCom.DOOrthoSize(5, 2);

        // timeDisabled stays true here; OnSceneLoaded clears it.
        player.GetComponent<PlayerMovement>().controlDisabled = false;
        player.GetComponent<Rigidbody2D>().isKinematic = false;
        player.GetComponent<BoxCollider2D>().enabled = true;
        // Registered only after the cutscene, so an earlier scene load doesn't trigger it.
        SceneManager.sceneLoaded +=OnSceneLoaded;
        // Move player
        player.transform.position = new Vector3(-7.4f,77.92f,0);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unsubscribing first makes the handler run once.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Guards against the player having been destroyed by the scene load.
        if(player != null)
        { 
            player.transform.position += new Vector3(0,40,0);
            player.GetComponent<PlayerMovement>().timeDisabled = false;
        } 
    }

}
