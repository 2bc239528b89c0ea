/*
 * Waits until a Player exists and sets its timeDisabled flag. It then tweens this object's y to
 * 180 over four seconds. After four real seconds, it turns the flag off again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class cameraPan : MonoBehaviour
{
    PlayerMovement player;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Startup());
    }

    IEnumerator Startup()
    {
        yield return new WaitUntil(() => GameObject.FindGameObjectWithTag("Player") != null);

        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();

        player.timeDisabled = true;
        GetComponent<cameraController>().transform.DOMoveY(180, 4);
        // Realtime means timeScale changes don't stretch this wait.
        yield return new WaitForSecondsRealtime(4);
        player.timeDisabled = false;
    }
}
