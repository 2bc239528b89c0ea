/*
 * Resets the save to the intro level with music set 0, marks the game complete and writes the
 * save. It then plays the credits: the logo fades in and out, then six credit lines from
 * textManager fade in and out in turn. Finally it waits for this object's AudioSource to stop,
 * reloads the current save and loads scene 0.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    private Text txt;
    [SerializeField]
    private Image logo;
    void Start()
    {
        saveManager.setLevel("Intro_0");
        saveManager.setMusicSet(0);
        saveManager.setMusicSetPart(0);
        saveManager.setComplete();
        saveManager.saveToXML();
        txt = transform.GetChild(0).GetComponent<Text>();
        StartCoroutine(credits());
    }

    IEnumerator credits()
    {
        saveManager.setComplete();
        yield return new WaitForEndOfFrame();
        logo.DOFade(1, 2);
        yield return new WaitForSeconds(4);
        logo.DOFade(0, 2);
        yield return new WaitForSeconds(3);

        // i runs 1 to 6; each line takes 7 seconds, with a 2 s fade-in, 4 s shown, and a 2 s
        // fade-out inside the last 3 s.
        for (int i=1;i< 7; i++)
        {
            txt.text = textManager.getCreditsLine(i);
            txt.DOFade(1, 2);
            yield return new WaitForSeconds(4);
            txt.DOFade(0, 2);
            yield return new WaitForSeconds(3);
        }

        yield return new WaitForEndOfFrame();

        // Returning to the menu waits for the credits music, however long it runs past the text.
        yield return new WaitUntil(() => GetComponent<AudioSource>().isPlaying==false);

        saveManager.changeCurrentSave(saveManager.getSaveNum());
        SceneManager.LoadScene(0, LoadSceneMode.Single);

    }

}
