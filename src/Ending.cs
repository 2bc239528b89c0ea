using UnityEngine;

public class Ending : MonoBehaviour
{
    // Moves down by one band, the level's vertical distance between screens.
    public void moveDown()
    {
        float band = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>().levelDist.y;
        transform.position -= new Vector3(0, band, 0);
    }
}
