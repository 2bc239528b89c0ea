/*
 * Reshapes this object's polygon collider on every OnTriggerStay2D call while a collider tagged
 * "1" or "2" overlaps it, so the outline keeps only the points inside that trigger plus cut points
 * found by raycasts placed at the hand. Start caches the unmodified outline and a copy offset by
 * the local position, and each stay call rebuilds from that cache. Whether this object's level
 * equals HandMovement.level or the one after it picks which tag counts. The levelData component's
 * levelType picks the ray layout and how the cut points are spliced into the outline.
 * OnTriggerExit2D switches the collider off when the matching trigger leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class collisionControl : MonoBehaviour
{
    /// <summary>
    /// First PolygonCollider2D on the object; OnTriggerStay2D overwrites its path and can leave it
    /// with two paths until the next call.
    /// </summary>
    PolygonCollider2D col;

    private GameObject hand;

    /// <summary>
    /// Working outline for the current stay call, in collider space.
    /// </summary>
    private Vector2[] pointMod;
    /// <summary>
    /// Collider points as read in Start; every rebuild starts from them.
    /// </summary>
    private Vector2[] initialPoints;
    /// <summary>
    /// initialPoints shifted by the local position; these are the points tested against the trigger
    /// with OverlapPoint.
    /// </summary>
    private Vector2[] initialPointsWorld;

    public bool manualLevelControl;

    /// <summary>
    /// Equal to HandMovement.level means the trigger tagged "1" applies; one more than it means the
    /// one tagged "2" applies.
    /// </summary>
    public int level;

    private levelData levelData;

    void Start()
    {
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();

        hand = GameObject.FindGameObjectWithTag("Hand");
        // Indexing [0] throws if the object has no PolygonCollider2D.
        col = GetComponents<PolygonCollider2D>()[0];
        initialPoints = col.points;
        initialPointsWorld = new Vector2[col.points.Length];
        // Must follow the two assignments above, because it reads initialPoints and fills the
        // array just sized.
        reinitializePoints();
        if (!manualLevelControl)
        {
            // The parent's name must parse as an integer, otherwise int.Parse throws.
            level = int.Parse(transform.parent.name);
        }

        SceneManager.sceneUnloaded += OnSceneUnloaded;
    }

    /// <summary>
    /// Adds only the local position, so parent transforms and rotation are not applied. Example:
    /// point (1,2) with local position (5,0) becomes (6,2). Public so the offsets can be refreshed
    /// after the object moves.
    /// </summary>
    public void reinitializePoints()
    {
        for (int i = 0; i < initialPointsWorld.Length; i++)
        {
            initialPointsWorld[i] = initialPoints[i] + new Vector2(transform.localPosition.x, transform.localPosition.y);
        }
    }

    /// <summary>
    /// After any scene other than GlobalAssets unloads, looks up the LevelData object and reloads
    /// levelData from it; it stays subscribed until such an object is found.
    /// </summary>
    private void OnSceneUnloaded(Scene scene)
    {
        if (scene.name != "GlobalAssets")
        {
            GameObject mainCamera = GameObject.FindGameObjectWithTag("LevelData");

            if (mainCamera != null)
            {
                SceneManager.sceneUnloaded -= OnSceneUnloaded;
                levelData = mainCamera.GetComponent<levelData>();
            }
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        // Only triggers tagged "1" or "2" drive the collider.
        if (other.tag != "1" && other.tag != "2")
        {
            return;
        }

        // The collider is turned off only when the trigger matching this level leaves: tag "1" on
        // the hand's level, tag "2" on the next.
        if (HandMovement.level == level)
        {
            if (other.gameObject.tag == "1")
            {
                col.enabled = false;
                return;
            }
        }
        else if (HandMovement.level + 1 == level)
        {
            if (other.gameObject.tag == "2")
            {
                col.enabled = false;
                return;
            }
        }
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag != "1" && other.tag != "2")
        {
            return;
        }

        // Objects on any other level lose their collider while overlapped.
        if (HandMovement.level != level && HandMovement.level + 1 != level)
        {
            col.enabled = false;
            return;
        }

        // side sets which of the two hits comes first in the outline; level type 2 flips it below.
        int side = 0;

        if (HandMovement.level == level)
        {
            side = 0;
            if (other.gameObject.tag == "2")
            {
                return;
            }
        }
        else if (HandMovement.level + 1 == level)
        {
            side = 1;
            if (other.gameObject.tag == "1")
            {
                return;
            }
        }

        
        // Re-enabled because an exit or a level mismatch may have turned it off.
        col.enabled = true;
        // pointMod starts as the same array as initialPoints; the writes below go only into newly
        // allocated arrays, so the stored outline stays intact.
        pointMod = initialPoints;
        var hitRight = new RaycastHit2D();
        var hitLeft = new RaycastHit2D();
        var hitMidRight = new RaycastHit2D();
        var hitMidLeft = new RaycastHit2D();

        // hitFlag limits the cut to the first point outside the trigger, and index records where
        // it is. If every point overlaps, no cut is made and index stays 0.
        bool hitFlag = false;
        int index = 0;

        

        float handPosX = 0;
        float handPosY = 0;
        float lineOfSymAdjustment1 = 0;

        for (int i = 0; i < initialPointsWorld.Length; i++)
        {
            if(other.OverlapPoint(initialPointsWorld[i]) == false && !hitFlag)
            {
                // Grows the outline by one and leaves slot i free. For example, [A,B,C,D] with i=2
                // becomes [A,B,_,C,D], and both slots 2 and 3 are then overwritten with hits.
                var tempPointMod = new Vector2[pointMod.Length + 1];
                if (levelData.levelType != 3)
                {
                    for (int j = 0; j < pointMod.Length; j++)
                    {
                        if(j < i)
                        {
                            tempPointMod[j] = pointMod[j];
                        }
                        else
                        {
                            tempPointMod[j + 1] = pointMod[j];
                        }


                    }
                    pointMod = tempPointMod;
                }

                
                // The object is on layer 8 while the rays are cast and is put on layer 2, Unity's
                // Ignore Raycast layer, afterwards.
                gameObject.layer = 8;

                // Looked up again if the cached hand reference has been destroyed.
                if (hand == null)
                {
                    hand = GameObject.FindGameObjectWithTag("Hand");
                }


                handPosX = hand.transform.position.x;
                handPosY = hand.transform.position.y;

                // Mirrors the hand x across levelData.lineOfSymmetry. With symmetry 1 and hand x 3
                // it is 2*1-3 = -1.
                lineOfSymAdjustment1 = -handPosX + levelData.lineOfSymmetry * 2;

                // Types 0, 1 and 3 shift both x positions by half the Cameras object's local x.
                if (levelData.levelType == 0 || levelData.levelType == 3 || levelData.levelType == 1)
                {
                    handPosX += GameObject.FindGameObjectWithTag("Cameras").transform.localPosition.x / 2;
                    lineOfSymAdjustment1 += GameObject.FindGameObjectWithTag("Cameras").transform.localPosition.x / 2;
                }
                switch (levelData.levelType)
                {
                    case 0:
                        // Two vertical rays at the hand x, one from y -20 going up and one from y
                        // 20 going down, each 50 long and limited to the RaycastMask layer.
                        hitLeft = Physics2D.Raycast(new Vector2(handPosX, -20), Vector2.up, 50, 1 << LayerMask.NameToLayer("RaycastMask"));
                        hitRight = Physics2D.Raycast(new Vector2(handPosX, 20), Vector2.down, 50, 1 << LayerMask.NameToLayer("RaycastMask"));
                        break;
                    case 1:
                        // Direction from the hand's z rotation: 0 degrees gives (1,0) and 90 gives
                        // (0,1). One ray goes out from the origin, the other from 20 units along
                        // that direction back toward it.
                        Vector2 handUp = new Vector2(Mathf.Cos(hand.transform.eulerAngles.z * Mathf.Deg2Rad), Mathf.Sin(hand.transform.eulerAngles.z * Mathf.Deg2Rad));

                        hitLeft = Physics2D.Raycast(new Vector2(0, 0), handUp, 100, 1 << LayerMask.NameToLayer("RaycastMask"));
                        hitRight = Physics2D.Raycast(handUp * 20, -handUp, 100, 1 << LayerMask.NameToLayer("RaycastMask"));
                        break;
                    case 2:
                        // Horizontal rays at the hand y, from each side.
                        hitLeft = Physics2D.Raycast(new Vector2(-20, handPosY), Vector2.right, 50, 1 << LayerMask.NameToLayer("RaycastMask"));
                        hitRight = Physics2D.Raycast(new Vector2(20, handPosY), Vector2.left, 50, 1 << LayerMask.NameToLayer("RaycastMask"));

                        if (side == 0)
                        {
                            side = 1;
                        }
                        else if (side == 1)
                        {
                            side = 0;
                        }
                        break;
                    case 3:
                        hitLeft = Physics2D.Raycast(new Vector2(handPosX, -20), Vector2.up, 50, 1 << LayerMask.NameToLayer("RaycastMask"));
                        hitRight = Physics2D.Raycast(new Vector2(handPosX, 20), Vector2.down, 50, 1 << LayerMask.NameToLayer("RaycastMask"));

                        // A second vertical pair at the mirrored x.
                        hitMidLeft = Physics2D.Raycast(new Vector2(lineOfSymAdjustment1, -20), Vector2.up, 50, 1 << LayerMask.NameToLayer("RaycastMask"));
                        hitMidRight = Physics2D.Raycast(new Vector2(lineOfSymAdjustment1, 20), Vector2.down, 50, 1 << LayerMask.NameToLayer("RaycastMask"));
                        break;
                }
                // Stores the hits in slots i and i+1, converted back to collider space by
                // subtracting the local position; side decides their order.
                if (levelData.levelType != 3)
                {
                    if (side == 0)
                    {
                        pointMod[i] = new Vector2(hitLeft.point.x - transform.localPosition.x, hitLeft.point.y - transform.localPosition.y);
                        pointMod[i+1] = new Vector2(hitRight.point.x - transform.localPosition.x, hitRight.point.y - transform.localPosition.y);
                    }
                    else
                    {
                        pointMod[i+1] = new Vector2(hitLeft.point.x - transform.localPosition.x, hitLeft.point.y - transform.localPosition.y);
                        pointMod[i] = new Vector2(hitRight.point.x - transform.localPosition.x, hitRight.point.y - transform.localPosition.y);
                    }
                }
                

                index = i;
                hitFlag = true;
                gameObject.layer = 2;
            }
        }

        var pointModList = new List<Vector2>();
        bool? doOnce = null;
        if (levelData.levelType == 3)
        {
            // Walks the outline backwards. The first overlapped point is preceded by the left hit,
            // and every overlapped point is kept. The first gap after them adds the mirrored pair
            // of hits once.
            if (side == 0)
            {
                int overlapCount = 0;
                float furthestX = -10;

                for (int i = pointMod.Length - 1; i>= 0;i--)
                {
                    if (pointMod[i].x > furthestX)
                    {
                        furthestX = pointMod[i].x;
                    }
                    if (other.OverlapPoint(new Vector2(pointMod[i].x + transform.localPosition.x, pointMod[i].y + transform.localPosition.y)))
                    {
                        if (doOnce == null)
                        {
                            doOnce = true;
                            if (hitLeft.collider != null)
                            {
                                pointModList.Add(new Vector2(hitLeft.point.x - transform.localPosition.x, hitLeft.point.y - transform.localPosition.y));
                            }
                        }

                        pointModList.Add(pointMod[i]);
                        overlapCount++;
                    }
                    else if (doOnce == true)
                    {
                        if (hitMidLeft.collider != null)
                        {
                            pointModList.Add(new Vector2(hitMidLeft.point.x - transform.localPosition.x, hitMidLeft.point.y - transform.localPosition.y));
                            pointModList.Add(new Vector2(hitMidRight.point.x - transform.localPosition.x, hitMidRight.point.y - transform.localPosition.y));
                        }
                        doOnce = false;
                    }
                }

                // A single overlapped point, or an outline that straddles world x 0 with none
                // overlapped, is replaced by the four hits alone and skips the right-hit append.
                if ( (overlapCount == 1) || (pointMod[0].x + transform.position.x < 0 && furthestX + transform.position.x > 0 && overlapCount == 0))
                {
                    if (hitMidLeft.collider != null)
                    {
                        pointModList.Clear();

                        pointModList.Add(new Vector2(hitMidLeft.point.x - transform.localPosition.x, hitMidLeft.point.y - transform.localPosition.y));
                        pointModList.Add(new Vector2(hitMidRight.point.x - transform.localPosition.x, hitMidRight.point.y - transform.localPosition.y));

                        pointModList.Add(new Vector2(hitRight.point.x - transform.localPosition.x, hitRight.point.y - transform.localPosition.y));
                        pointModList.Add(new Vector2(hitLeft.point.x - transform.localPosition.x, hitLeft.point.y - transform.localPosition.y));
                        goto removeCols;
                    }
                }
                // Closes the outline with the right hit.
                if (hitRight.collider != null)
                {
                    pointModList.Add(new Vector2(hitRight.point.x - transform.localPosition.x, hitRight.point.y - transform.localPosition.y));
                }
            }
            else
            {
                // When the left ray hit a collider whose bounds straddle x 0, the shape is split
                // into two paths.
                if (hitLeft.collider != null && hitLeft.collider.bounds.min.x < 0 && hitLeft.collider.bounds.max.x > 0)
                {
                    var topCollider = new List<Vector2>();

                    // pathCount must be 2 before SetPath(1) is called.
                    col.pathCount = 2;

                    // Overlapped points before the first gap go to path 0, which that gap closes
                    // with the right and left hits. Overlapped points after it go to path 1, which
                    // the next gap closes with the mirrored hits.
                    for (int i = 0; i < pointMod.Length; i++)
                    {
                        if (other.OverlapPoint(new Vector2(pointMod[i].x + transform.localPosition.x, pointMod[i].y + transform.localPosition.y)))
                        {
                            if (doOnce == null)
                            {
                                pointModList.Add(pointMod[i]);
                            }
                            else
                            {
                                doOnce = true;
                                topCollider.Add(pointMod[i]);
                            }
                        }
                        else
                        {
                            if (doOnce == null)
                            {
                                pointModList.Add(new Vector2(hitRight.point.x - transform.localPosition.x, hitRight.point.y - transform.localPosition.y));
                                pointModList.Add(new Vector2(hitLeft.point.x - transform.localPosition.x, hitLeft.point.y - transform.localPosition.y));
                                doOnce = false;
                            }
                            else if (doOnce == true)
                            {
                                topCollider.Add(new Vector2(hitMidLeft.point.x - transform.localPosition.x, hitMidLeft.point.y - transform.localPosition.y));
                                topCollider.Add(new Vector2(hitMidRight.point.x - transform.localPosition.x, hitMidRight.point.y - transform.localPosition.y));

                                break; //When doOnce is true, the loop is broken, otherwise we get doubles.
                            }
                        }
                    }

                    pointMod = new Vector2[pointModList.Count];

                    for (int i = 0; i < pointModList.Count; i++)
                    {
                        pointMod[i] = pointModList[i];
                    }

                    col.SetPath(0, pointMod);

                    pointMod = new Vector2[topCollider.Count];
                    for (int i = 0; i < topCollider.Count; i++)
                    {
                        pointMod[i] = topCollider[i];
                    }
                    col.SetPath(1, pointMod);
                    // Returning here keeps path 1, which the reset at the end would drop.
                    return;
                }
                // For an outline starting right of x 0, walks backwards, opening with the mirrored
                // left hit. It stops at the first gap after that, but only if the mirrored right
                // ray hit something.
                if (pointMod[0].x + transform.localPosition.x > 0)
                {
                    for (int i = pointMod.Length - 1; i >= 0; i--)
                    {
                        if (other.OverlapPoint(new Vector2(pointMod[i].x + transform.localPosition.x, pointMod[i].y + transform.localPosition.y)))
                        {
                            if (doOnce == null)
                            {
                                doOnce = true;
                                if (hitMidLeft.collider != null)
                                {
                                    pointModList.Add(new Vector2(hitMidLeft.point.x - transform.localPosition.x, hitMidLeft.point.y - transform.localPosition.y));
                                }
                            }

                            pointModList.Add(pointMod[i]);
                        }
                        else if (doOnce == true)
                        {
                            if (hitMidRight.collider != null)
                            {
                                pointModList.Add(new Vector2(hitMidRight.point.x - transform.localPosition.x, hitMidRight.point.y - transform.localPosition.y));
                                break;
                            }
                        }
                        
                    }
                }
                else
                {
                    // Otherwise keeps every overlapped point and inserts the right and left hits
                    // once, at the first gap.
                    for (int i = 0; i < pointMod.Length; i++)
                    {
                        if (other.OverlapPoint(new Vector2(pointMod[i].x + transform.localPosition.x, pointMod[i].y + transform.localPosition.y)))
                        {
                            pointModList.Add(pointMod[i]);
                        }
                        else
                        {
                            if (doOnce == null)
                            {
                                pointModList.Add(new Vector2(hitRight.point.x - transform.localPosition.x, hitRight.point.y - transform.localPosition.y));
                                pointModList.Add(new Vector2(hitLeft.point.x - transform.localPosition.x, hitLeft.point.y - transform.localPosition.y));
                                doOnce = true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Other level types keep the two cut points at index and index+1 plus every point
            // still inside the trigger.
            for (int i = 0; i < pointMod.Length; i++)
            {
                if (i == index || i == index+1)
                {
                    pointModList.Add(pointMod[i]);
                }
                else if (other.OverlapPoint(new Vector2(pointMod[i].x + transform.localPosition.x, pointMod[i].y + transform.localPosition.y)))
                {
                    pointModList.Add(pointMod[i]);
                }
            }
        }
        

        
        // Jump target for the four-hit case; every case except the two-path split ends here.
        removeCols:

        pointMod = new Vector2[pointModList.Count];

        for (int i = 0; i < pointModList.Count; i++)
        {
            pointMod[i] = pointModList[i];
        }
        // Drops the second path a split shape left behind.
        col.pathCount = 1;
        col.points = pointMod;
    }
}
