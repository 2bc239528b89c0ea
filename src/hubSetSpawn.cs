/*
 * Picks the hub spawn point from the highest hub progress flag set (5, then 3, then 1, otherwise
 * the default) and stores it on levelData. With progress 3 or 5, advanceHand moves the hand
 * forward afterwards. It waits for another scene to load plus two frames. Then, each frame, it
 * sets rotateAmount -5 and moveAmount 10 and calls moveTime, until the hand passes sWidth or the
 * level reaches levelLimitHigh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class hubSetSpawn : MonoBehaviour
{
    private void Start()
    {
        Vector2 spawn = new Vector2(-2,182);
        bool goforward = false;
        // Flags are checked from highest to lowest, so later progress wins.
        if(saveManager.getHubProgress(5)) {
            spawn = new Vector2(-6.16f,183.2f);
            goforward = true;
        }
        else if(saveManager.getHubProgress(3)) {
            spawn = new Vector2(-1.1f,182.1f);
            goforward = true;
        }
        else if(saveManager.getHubProgress(1)) {
            spawn = new Vector2(5,181);
        }
        GetComponent<levelData>().spawnPosition = spawn; 
        if (goforward)
        {
            StartCoroutine(advanceHand(true));
        }
        else
        {
            // With forward false the coroutine only waits and then ends.
            StartCoroutine(advanceHand(false));
        }
    }

    IEnumerator advanceHand(bool forward)
    {
        // Waits until a second scene is loaded, so the tagged Hand can exist.
        yield return new WaitUntil(()=>SceneManager.sceneCount>1);

        yield return new WaitForEndOfFrame();
        
        yield return new WaitForEndOfFrame();
        if (forward)
        {
            var hand = GameObject.FindGameObjectWithTag("Hand").GetComponent<HandMovement>();

            while(hand.transform.position.x<HandMovement.sWidth&&HandMovement.level<hand.levelLimitHigh)
            {
                // Both amounts are set again before every moveTime call.
                hand.rotateAmount = -5;
                hand.moveAmount = 10;
                hand.moveTime();
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
