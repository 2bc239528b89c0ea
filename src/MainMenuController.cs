/*
 * Makes the menu canvas interactable after the next scene load. startGame fades the canvas group's
 * alpha from 1 toward 0 over two seconds, then hands control to the intro sequence or the player,
 * and unloads the Startup scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    private CanvasGroup cg;

    void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;

        cg = GetComponent<CanvasGroup>();
        cg.interactable = true;
    }

    public void startGame()
    {
        StartCoroutine(fade());
    }

    /// <summary>
    /// Needs cg, which is assigned only after a scene load that follows Start.
    /// </summary>
    IEnumerator fade()
    {
        float startTime = Time.time;
        float endTime = Time.time + 2;

        while (Time.time < endTime)
        {
            // Alpha falls linearly with elapsed time: one second in, it is -(1/2)+1 = 0.5.
            cg.alpha = -((Time.time - startTime) / (endTime - startTime)) + 1;
            yield return new WaitForEndOfFrame();
        }

        PlayerMovement playerMovement = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
        if (SceneManager.GetActiveScene().name == "Intro_0")
        {
            GameObject.FindGameObjectWithTag("LevelData").GetComponent<introScene>().start();
        }
        else
        {
            playerMovement.controlDisabled = false;
            playerMovement.respawn(true);
        }

        SceneManager.UnloadSceneAsync("Startup");
    }
}
