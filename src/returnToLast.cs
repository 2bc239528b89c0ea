using UnityEngine;

public class returnToLast : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The exit of this level leads back to the level stored in the save.
        GetComponent<levelData>().nextScene = saveManager.getLevel();
    }
}
