using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float offset;

    private float playerX;
    private float playerVel;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        playerVel=GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>().velocity.x;
        playerX = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>().transform.position.x;
        // Follows to the right only: the camera never moves left, so the player stays at most
        // offset ahead of it.
        if (playerX > transform.position.x + offset)
        {
            transform.position = new Vector3(playerX-offset, transform.position.y, transform.position.z);
        }
    }
}
