/*
 * Moves a hand along or around the current screen each time moveTime is called, and turns
 * crossings of the screen edges into changes of the shared level number. The hand's motion depends
 * on levelData.levelType: types 0 and 3 slide it along x, type 2 slides it along y, and type 1
 * spins it. Each level change calls movePlayer to shift the player one step, then updateCameras to
 * refresh every camera. Start must run before moveTime, because it looks up the two MeshControl
 * objects that set the screen bounds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HandMovement : MonoBehaviour
{
    public int levelLimitHigh, levelLimitLow;
    public float rotateAmount, moveAmount;
    /// <summary>
    /// Static, so every HandMovement and any other script shares one level value; it survives scene
    /// loads until reset sets it back to 1.
    /// </summary>
    public static int level = 1;
    private levelData levelData;
    private MeshControl mesh1, mesh2;
    private Transform hand2;
    private Vector3 trailVel;

    public bool isDLCEnd, firstTime;

    public float realRot;

    public int speedmod = 1;

    /// <summary>
    /// These are static and are refreshed from mesh1 on every moveTime call, so other scripts see
    /// the bounds from the latest step.
    /// </summary>
    public static float sWidth, sWidthNeg;
    private float sWidthNegAlt, sHeight;

    void Start()
    {
        // This subscription is removed again in OnDestroy, so a destroyed hand is not called on
        // later scene loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
        hand2 = transform.GetChild(0);
        mesh1 = GameObject.FindGameObjectWithTag("1").GetComponent<MeshControl>();
        mesh2 = GameObject.FindGameObjectWithTag("2").GetComponent<MeshControl>();
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        // Levels run from 2 up to levelData.lastScreen; reset lowers the bottom to 1 and
        // updateLevelData raises it back to 2.
        levelLimitLow = 2;
        levelLimitHigh = levelData.lastScreen;
        speedmod = 1;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        updateCameras();
    }

    void Update()
    {
        // If anything drops the shared level below the floor, it is pulled back up, the player is
        // stepped forward once and the cameras are refreshed.
        if (level < levelLimitLow)
        {
            level = levelLimitLow;
            movePlayer(false);
            updateCameras();
        }
    }

    void movePlayer(bool forward)
    {
        // The player moves normally unless the DLC is owned and this hand marks the DLC end. In
        // that case only the first call moves the player; every later call lowers the level and
        // lowers the ending instead.
        if (!saveManager.getDLC() || !isDLCEnd)
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().movePlayerThroughLevel(forward);
        }
        else
        {
            if (firstTime)
            {
                firstTime = false;
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().movePlayerThroughLevel(forward);
            }
            else
            {
                level--;
                updateCameras();
                GameObject.FindGameObjectWithTag("Finish").GetComponent<Ending>().moveDown();
            }
        }

    }

    public void moveTime()
    {
        if (!isDLCEnd)
        {
            speedmod = 1;
        }
        if (hand2 is null)
        {
            hand2 = transform.GetChild(0);
        }
        if (levelData == null)
        {
            levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        }

        // For example, screenWidth 10 gives sWidth 10, sWidthNeg -10.5 and sWidthNegAlt -12, so
        // the backward limit for type 3 sits further left than for type 0.
        sWidth = mesh1.screenWidth;
        sWidthNeg = -mesh1.screenWidth - 0.5f;
        sWidthNegAlt = -mesh1.screenWidth - 2;
        sHeight = mesh1.screenHeight;



        //Level limiter
        if ((transform.position.x <= sWidthNeg && levelData.levelType == 0) ||
                (transform.position.y <= -sHeight && levelData.levelType == 2) ||
                transform.position.x <= sWidthNegAlt && levelData.levelType == 3)
        {

            // At the lowest level with positive rotation, backward travel stops here. A type 0
            // hand is parked at -screenWidth-1, and moveTime returns before moving or updating the
            // meshes.
            if (level <= levelLimitLow)
            {
                if (rotateAmount > 0)
                {
                    if (levelData.levelType == 0)
                    {
                        transform.position = new Vector3(-mesh1.screenWidth - 1, -10, -7);
                    }

                    return;
                }
            }
            else if (level >= levelLimitHigh)
            {
                // At the top level, negative rotation returns early; any other rotation still goes
                // back a level.
                if (rotateAmount < 0)
                {
                    return;
                }

                updateLevel(false);

            }
            //Moving Backwards
            else if (rotateAmount > 0)
            {
                updateLevel(false);
            }
        }

        //Level limit in level 0
        if (levelData.levelType == 0)
        {

            // This repeats the backward-edge test after the limiter block above, using the
            // position that block may already have reset.
            if (transform.position.x <= sWidthNeg && rotateAmount > 0)
            {
                updateLevel(false);
            }
        }
        //Level limit in level 2
        else if (levelData.levelType == 2)
        {

            if (transform.position.y <= -sHeight && rotateAmount > 0)
            {
                updateLevel(false);
            }
        }
        else if (levelData.levelType == 3)
        {

            if (transform.position.x <= sWidthNegAlt && rotateAmount > 0)
            {
                updateLevel(false);
            }
        }


        switch (levelData.levelType)
        {
            case 0:
                transform.position += new Vector3(speedmod * moveAmount, 0, 0);
                break;
            case 1:
                // For type 1, the level comes from the total rotation and not from position.
                // realRot is kept between 0 and -360 times the number of levels above the floor.
                realRot += rotateAmount;


                if (realRot > 0 || realRot < 360 * -(levelLimitHigh - levelLimitLow))
                {
                    if (realRot >= 0)
                    {
                        realRot = 0;
                    }
                    else
                    {
                        // Past the last full turn, the rotation is pinned there and the level is
                        // set to the top level.
                        realRot = 360 * -(levelLimitHigh - levelLimitLow);
                        int prevLevel = level;
                        level = levelLimitHigh;
                        if(prevLevel > level)
                            movePlayer(true);
                        else if(prevLevel < level)
                            movePlayer(false);
                        updateCameras();
                    }
                }
                else
                {
                    int prevLevel = level;
                    // For example, with levelLimitLow 2 and realRot -400, FloorToInt(400/360) is
                    // 1, so the level is 3. A fall in level moves the player with true, a rise
                    // with false.
                    level = Mathf.FloorToInt(-realRot / 360) + levelLimitLow;
                    if(prevLevel > level)
                        movePlayer(true);
                    else if(prevLevel < level)
                        movePlayer(false);
                    updateCameras();
                }
                // The hand faces the accumulated angle plus a half turn, while hand2 is kept at a
                // fixed world angle of 180.
                transform.eulerAngles = new Vector3(0, 0, realRot + 180);
                hand2.eulerAngles = new Vector3(0, 0, 180);
                break;
            case 2:
                transform.position += new Vector3(0, speedmod * moveAmount, 0);
                break;
            case 3:
                transform.position += new Vector3(speedmod * moveAmount, 0, 0);
                // hand2 is mirrored across lineOfSymmetry: x becomes 2·line − x, so the two hands
                // meet at the line.
                hand2.position = new Vector3(-transform.position.x + levelData.lineOfSymmetry * 2, transform.position.y, transform.position.z);
                break;
        }


        // Forward crossing happens at the right edge, the top edge or, for type 3, the symmetry
        // line; each triggers updateLevel(true).
        if (transform.position.x >= sWidth || transform.position.y >= sHeight || (transform.position.x >= levelData.lineOfSymmetry && levelData.levelType == 3))
        {
            updateLevel(true);
        }

        mesh1.updateMeshes(levelData.levelType);
        mesh2.updateMeshes(levelData.levelType);

    }

    /// <summary>
    /// With positive moveAmount, the hand is sent back to its start edge and the level goes up,
    /// whatever normal is. Otherwise, only normal false steps the level down and places the hand at
    /// the far edge.
    /// </summary>
    private void updateLevel(bool normal)
    {
        if (moveAmount > 0)
        {
            if (levelData.levelType == 0)
            {
                transform.position = new Vector3(-mesh1.screenWidth - 1, -10, -7);
            }
            else if (levelData.levelType == 2)
            {
                transform.position = new Vector3(-9, -5, -7);
            }
            else if (levelData.levelType == 3)
            {
                transform.position = new Vector3(-mesh1.screenWidth - 3, -10, -7);
            }

            movePlayer(false);
            level += 1;
        }
        else if (normal == false)
        {
            movePlayer(true);
            level -= 1;
            if (levelData.levelType == 0)
            {
                transform.position = new Vector3(mesh1.screenWidth, -10, -7);
            }
            else if (levelData.levelType == 2)
            {
                transform.position = new Vector3(-9, 5, -7);
            }
            else if (levelData.levelType == 3)
            {
                transform.position = new Vector3(levelData.lineOfSymmetry, -10, -7);
            }
        }
        updateCameras();
    }

    /// <summary>
    /// BroadcastMessage calls updateCameras on each object tagged Cameras and on all its children.
    /// </summary>
    private void updateCameras()
    {
        GameObject[] allCameras = GameObject.FindGameObjectsWithTag("Cameras");
        foreach (GameObject camera in allCameras)
        {
            camera.BroadcastMessage("updateCameras");
        }
    }

    /// <summary>
    /// This also lowers the floor to 1, unlike Start and updateLevelData.
    /// </summary>
    public void reset()
    {
        levelLimitLow = 1;
        level = 1;
        levelLimitHigh = levelData.lastScreen;
    }

    /// <summary>
    /// Call this after the LevelData object changes, so the bounds follow the new level set.
    /// </summary>
    public void updateLevelData()
    {
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        levelLimitLow = 2;
        levelLimitHigh = levelData.lastScreen;
    }
}
