/*
 * Sits on a child of a body that carries a Rigidbody2D and a SpringJoint2D. The instance marked
 * first pulls its parent toward the player each physics step through a TargetJoint2D. The others
 * switch their spring on when the player touches them. Any instance switches its spring off on
 * touching pile_end. Until a Player exists, FixedUpdate only searches for one.
 */
using UnityEngine;

public class endPlayers : MonoBehaviour
{
    [SerializeField]
    private bool isFirst = false;

    private bool isEnabled = false;

    private BoxCollider2D boxCol;

    private PlayerMovement player;

    private Rigidbody2D rb;
    private SpringJoint2D sj;

    private TargetJoint2D tj;

    // Start is called before the first frame update
    void Start()
    {
        rb = transform.parent.GetComponent<Rigidbody2D>();
        sj = transform.parent.GetComponent<SpringJoint2D>();
        if (isFirst)
        { tj = transform.parent.GetComponent<TargetJoint2D>();
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
            }
        }
    }

    Transform playerTransform;

    private void FixedUpdate()
    {
        if (playerTransform == null)
        {
            if(GameObject.FindGameObjectWithTag("Player")!= null)
            { 
                playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
            }
            return;
        }

        if (!this.enabled)
        {
            transform.eulerAngles = -rb.transform.eulerAngles;
            return;
        }

        if (isFirst)
        {
            tj.target = playerTransform.position;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // isEnabled makes the spring attach once. The first instance is skipped because it follows
        // the player through its target joint instead.
        if (!isFirst && !isEnabled)
        {
            if (collision.tag == "Player")
            {
                sj.enabled = true;
                // A random anchor x in -1..1 spreads the followers.
                sj.connectedAnchor = new Vector2(Random.Range(-1f, 1f), 0.25f);
                isEnabled = true;
            }
        }
        // This check runs for every instance, the first included.
        if (collision.name == "pile_end")
        {
            sj.enabled = false;
        }
    }
}
