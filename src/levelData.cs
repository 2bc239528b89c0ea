using UnityEngine;

/// <summary>
/// The level's settings, on the object tagged LevelData. While scrolling is on it keeps the
/// cameras' local x at twice the player's x.
/// </summary>
public class levelData : MonoBehaviour
{
    public string nextScene;
    public Vector2 spawnPosition;
    // The number of the level's last screen.
    public int lastScreen;
    // The distance from one screen (level) to the next.
    public Vector2 levelDist;
    // 0 horizontal sweep, 1 dial, 2 vertical sweep, 3 mirrored double cut
    public int levelType;
    public bool isHub;
    public float lineOfSymmetry;
    public bool gravityMode;
    public bool disableScroll;

    private GameObject[] scrollObjects = new GameObject[0];
    private Transform player;

    void Start()
    {
        getScrollObjects();
    }

    public void getScrollObjects()
    {
        scrollObjects = GameObject.FindGameObjectsWithTag("Cameras");
        if (GameObject.FindGameObjectWithTag("Player") != null)
            player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        // The player lives in GlobalAssets, which can load after this level.
        if (player == null)
        {
            getScrollObjects();
            return;
        }
        if (disableScroll)
            return;

        for (int i = 0; i < scrollObjects.Length; i++)
        {
            // The last level's bridge camera is destroyed after this level has collected it.
            if (scrollObjects[i] == null)
                continue;
            Vector3 pos = scrollObjects[i].transform.localPosition;
            scrollObjects[i].transform.localPosition = new Vector3(player.position.x * 2, pos.y, pos.z);
        }
    }
}
