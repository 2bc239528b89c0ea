/*
 * Caches its rigidbody, collisionControl, particles, start and target local positions, the
 * world-minus-local offset and both first colliders at Start. reset puts the platform back at its
 * starting local position with zero velocity.
 */
using UnityEngine;

public class platFreeze : MonoBehaviour
{
    public GameObject attractedTo;
    private collisionControl colCon;
    private Rigidbody2D rb;
    private levelData levelData;
    private Vector3 attractionVector;
    private Vector3 attractionVectorRaw;
    private Vector3 originalPos;
    private ParticleSystem particles;
    private Vector3 vel = Vector3.zero;
    private Vector3 goalPos;
    private Vector3 difference;
    private PolygonCollider2D attractedToCol;
    private PolygonCollider2D col;

    private void Start()
    {
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        rb = GetComponent<PolygonCollider2D>().attachedRigidbody;
        colCon = GetComponent<collisionControl>();
        particles = GetComponentInChildren<ParticleSystem>();
        originalPos = transform.localPosition;
        goalPos = attractedTo.transform.localPosition;
        // A world position of (5,2,0) with a local position of (1,2,0) gives (4,0,0).
        difference = transform.position - transform.localPosition;
        attractedToCol = attractedTo.GetComponents<PolygonCollider2D>()[0];
        col = GetComponents<PolygonCollider2D>()[0];
    }

    public void reset()
    {
        vel = Vector3.zero;
        transform.localPosition = originalPos;
    }
}
