/*
 * Sets the background height and chooses the active light groups from two hub progress flags,
 * giving three stages: neither flag, one flag or both. The hub version turns off two groups in
 * every stage, leaving one lit. Other versions turn off one group per stage and apply the stage
 * again 0.6 seconds after each scene load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TimeOfDay : MonoBehaviour
{
    [SerializeField] private bool hubVer;
    [SerializeField] private Transform background;
    [SerializeField] private GameObject lightGroup1;
    [SerializeField] private GameObject lightGroup2;
    [SerializeField] private GameObject lightGroup3;
    void Start()
    {
        changeBackground();
        if(!hubVer)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    void changeBackground()
    {
        // Both flags move the background lowest (-28.3); one flag gives the middle (-11.84); none
        // gives the top (21).
        if(saveManager.getHubProgress(0) && saveManager.getHubProgress(1))
        {
            background.localPosition = new Vector3(0,-28.3f,10);
            lightGroup1.SetActive(false);
            if(hubVer)
            {
                lightGroup2.SetActive(false);
            }
        }
        else if(saveManager.getHubProgress(0) || saveManager.getHubProgress(1))
        {
            background.localPosition = new Vector3(0,-11.84f,10);
            lightGroup2.SetActive(false);
            if(hubVer)
            {
                lightGroup3.SetActive(false);
            }
        }
        else
        {
            background.localPosition = new Vector3(0,21,10);
            if(hubVer)
            {
                lightGroup1.SetActive(false);
                lightGroup3.SetActive(false);
            }
        }
    }
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StartCoroutine(retry());
    }
    IEnumerator retry()
    {
        // The delay gives the newly loaded scene time to settle before the save flags are read
        // again.
        yield return new WaitForSeconds(0.6f);
        changeBackground();
    }
    void OnDestroy()
    {
        // Unsubscribing is harmless for the hub version, which never subscribed.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        StopAllCoroutines();
    }
}
