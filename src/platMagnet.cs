/*
 * Pulls the platform toward attractedTo, or else attractedTo2, each physics step while its own
 * first collider and the target's first collider are enabled. When attraction ends, it drifts back
 * to originalPos. Movement runs SmoothDamp on local positions and adds difference to get the world
 * position for MovePosition. The collision and trigger callbacks clear canMove to halt motion and
 * re-initialise collisionControl points, and trigger callbacks can set it again.
 */
using UnityEngine;
using UnityEngine.U2D;

public class platMagnet : MonoBehaviour
{
    public GameObject attractedTo;
    public GameObject attractedTo2;
    private collisionControl colCon;
    private Rigidbody2D rb;
    private Vector3 originalPos;
    private Material mat;
    private Vector3 vel = Vector3.zero;
    private Vector3 goalPos;
    private Vector3 difference;
    private PolygonCollider2D attractedToCol;
    private PolygonCollider2D attractedToCol2;
    private PolygonCollider2D col;
    private bool hasTwo = false;
    private bool canMove = true;
    private bool readyToGo = true;

    private void Start()
    {
        rb = GetComponent<PolygonCollider2D>().attachedRigidbody;
        colCon = GetComponent<collisionControl>();
        mat = GetComponent<SpriteShapeRenderer>().material;
        originalPos = transform.localPosition;
        goalPos = attractedTo.transform.localPosition;
        difference = transform.position - transform.localPosition;
        if (attractedTo2 != null)
        {
            hasTwo = true;
        }
        attractedToCol = attractedTo.GetComponents<PolygonCollider2D>()[0];
        if (hasTwo)
        {
            attractedToCol2 = attractedTo2.GetComponents<PolygonCollider2D>()[0];
        }
        col = GetComponents<PolygonCollider2D>()[0];

    }

    private void FixedUpdate()
    {
        if(attractedTo == null)
        {
            return;
        }

        // attractedTo takes priority, and attractedTo2 is used only when the first target's
        // collider is off.
        if ((col.enabled && attractedToCol.enabled) || (col.enabled && hasTwo && attractedToCol2.enabled))
        {
            if (attractedToCol.enabled)
            {
                if (hasTwo)
                {
                    // With two targets, goalPos must be refreshed because the second branch may
                    // have overwritten it. With one target, the value cached at Start is kept.
                    goalPos = attractedTo.transform.localPosition;
                }

                mat.SetFloat("_Magnetize", 1f);

                if (canMove)
                {
                    readyToGo = true;
                    // Smooth time is 1 s and speed is capped at 3 units/s. difference, fixed at
                    // Start, turns the local result into a world position.
                    rb.MovePosition(Vector3.SmoothDamp(transform.localPosition, goalPos, ref vel, 1f, 3f, Time.fixedDeltaTime) + difference);
                }
            }
            else if(hasTwo && attractedToCol2.enabled)
            {
                goalPos = attractedTo2.transform.localPosition;
                mat.SetFloat("_Magnetize", 1f);

                if (canMove)
                {
                    readyToGo = true;
                    rb.MovePosition(Vector3.SmoothDamp(transform.localPosition, goalPos, ref vel, 1f, 3f, Time.fixedDeltaTime) + difference);
                }
            }
        }
        else if (readyToGo == true)
        {
            // The return to originalPos is not gated by canMove, and it clears the _Magnetize
            // shader value.
            rb.MovePosition(Vector3.SmoothDamp(transform.localPosition, originalPos, ref vel, 1f, 3f, Time.fixedDeltaTime) + difference);
            mat.SetFloat("_Magnetize", 0);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // Touching a Platform- or Collision-tagged collider halts attraction until a trigger
        // callback sets canMove again.
        if (collision.collider.tag == "Platform" || collision.collider.tag == "Collision")
        {
            colCon.reinitializePoints();
            canMove = false;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {

        // If the first collider's point count differs from the second's, for example 6 against 8,
        // movement stops before any tag is checked.
        int wholePoints = GetComponents<PolygonCollider2D>()[1].GetTotalPointCount();
        int cutPoints = GetComponents<PolygonCollider2D>()[0].GetTotalPointCount();
        if (wholePoints != cutPoints)
        {
            colCon.reinitializePoints();
            canMove = false;
            return;
        }

        // When the levels match, tag "2" blocks and "1" releases. When colCon.level is one higher,
        // the two roles are swapped.
        if (HandMovement.level == colCon.level)
        {

            if (collision.tag == "2")
            {
                colCon.reinitializePoints();
                canMove = false;
                vel = Vector3.zero;
            }
            else if (collision.tag == "1")
            {
                canMove = true;
            }
        }
        else if (HandMovement.level + 1 == colCon.level)
        {

            if (collision.tag == "1")
            {
                colCon.reinitializePoints();
                canMove = false;
                vel = Vector3.zero;
            }
            else if (collision.tag == "2")
            {
                canMove = true;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving the blocking tag's area lets the platform move again.
        if (HandMovement.level == colCon.level)
        {
            if (collision.tag == "2")
            {
                canMove = true;
            }
        }
        else if (HandMovement.level + 1 == colCon.level)
        {
            if (collision.tag == "1")
            {
                canMove = true;
            }
        }
    }

    public void reset()
    {
        // Zeroing vel makes the next SmoothDamp start from rest.
        vel = Vector3.zero;
        transform.localPosition = originalPos;
    }
}
