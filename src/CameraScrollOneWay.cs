/*
 * Scrolls a camera one way toward an end position as the player moves right. FixedUpdate keeps
 * looking for the tagged Player until it finds one, and does nothing else until then. Once it has
 * the player, it turns on the player's timeDisabled flag and lerps a target x. It eases the camera
 * toward that target with SmoothDamp while player control is enabled. It also keeps this object
 * pinned to the camera's left edge.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraScrollOneWay : MonoBehaviour
{
    [SerializeField]
    private Camera cam = new Camera();

    private Vector3 targetCamPos = Vector3.zero;

    private Vector3 velocity = Vector3.zero;

    private PlayerMovement pm;

    private Transform player;

    [SerializeField]
    private float endPos;
    // Start is called before the first frame update
    void Start()
    {
        if(GameObject.FindGameObjectWithTag("Player") != null)
        { 
            pm = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }
    }

    private void FixedUpdate()
    {
        if (pm == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                pm = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
                player = GameObject.FindGameObjectWithTag("Player").transform;
            }
            return;
        }
        if(!pm.timeDisabled && !pm.controlDisabled)
            pm.timeDisabled = true;

        // Vector3.Lerp clamps t to 0..1, so while the player is left of endPos the target x is
        // player x*2+3 (a player at 10 gives 23); the target reaches endPos only once the player
        // is 20 units past it.
        float progress= (player.position.x-endPos) / 20;

        // Only a larger x replaces the target, so the camera never scrolls back left.
        if (Vector3.Lerp(new Vector3(player.position.x * 2 + 3, 0, -5), new Vector3(endPos, 0, -5), progress).x> targetCamPos.x)
            targetCamPos = Vector3.Lerp(new Vector3(player.position.x*2+3, 0, -5),new Vector3(endPos ,0 ,-5),progress);
        
        // Half the view width is orthographicSize*aspect, so this puts the object at the camera's
        // left edge, at fixed height 80.
        transform.position = new Vector3(cam.transform.position.x - cam.orthographicSize * cam.aspect, 80, 0);
        if(!pm.controlDisabled)
            cam.transform.localPosition=Vector3.SmoothDamp(cam.transform.localPosition, new Vector3(targetCamPos.x, targetCamPos.y, cam.transform.localPosition.z), ref velocity, 0.5f);
    }
}
