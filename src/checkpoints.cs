/*
 * Watches the player's x position each frame. As each checkpoint's xPos is passed, in array order,
 * the player's respawnPoint moves to that checkpoint. Past threshold, the camera zooms out and
 * drifts toward a fixed point while a machine sound grows louder. Player references are fetched
 * lazily because the player may not exist at Start.
 */
using UnityEngine;

/*This is used for the boss fight of the game, this is used to update the position where the player respawns.
 */
public class checkpoints : MonoBehaviour
{
    [SerializeField]
    private checkpoint[] cps = new checkpoint[1];
    [SerializeField]
    private float threshold, threshold2;
    [SerializeField]
    private Camera cam = new Camera();
    private PlayerMovement pm;
    private Transform player;
    private levelData ld;
    private MeshControl renderMeshControl;
    private int currentCP;
    private Vector3 velocity = Vector3.zero;
    private AudioSource machineSound;
    private float orthoSizeVelocity;
    private float targetOrthoSize = 5f;
    private Vector3 targetCamPos = Vector3.zero;

    private void Start()
    {
        // Uses the second AudioSource, so the object needs at least two.
        machineSound = GetComponents<AudioSource>()[1];
        if (GameObject.FindGameObjectWithTag("Player") != null)
             setValues();
    }

    private void setValues()
    {
        pm = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        renderMeshControl = GameObject.FindGameObjectWithTag("1").GetComponent<MeshControl>();
    }

    private void Update()
    {
        if (player == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") == null)
            {
                return;
            }

            setValues();
        }

        // At most one checkpoint is advanced per frame, so the array must be ordered by increasing
        // xPos.
        if(cps.Length > currentCP)
        {
            if (player.position.x > cps[currentCP].xPos)
            {
                pm.respawnPoint = cps[currentCP].newSpawnPos;
                currentCP++;
            }
        }

        if (player.position.x > threshold)
        {
            // ld being null works as a one-time flag. The first frame past threshold disables
            // scroll and switches the music set.
            if (ld == null)
            {
                ld = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
                ld.disableScroll = true;
                MusicManager m = GameObject.FindGameObjectWithTag("MusicManager").GetComponent<MusicManager>();
                m.nextSet(2);
                m.endSync();
            }

            if (!pm.timeDisabled)
            {
                pm.timeDisabled = true;
            }

            // Progress counts 20 units past threshold2. At 10 units it is 0.5, giving ortho size
            // 18.5 and a camera halfway to (264,35,-5). The Lerp calls clamp progress to 0..1.
            float progress = (player.position.x - threshold2) / 20f;

            // Targets only update when the new x is further right, so the camera never drifts
            // back.
            if(Vector3.Lerp(new Vector3(player.position.x*2f, 0, -5f), new Vector3(264, 35, -5), progress).x > targetCamPos.x)
            {
                targetOrthoSize = Mathf.Lerp(5f, 32f, progress);
                targetCamPos = Vector3.Lerp(new Vector3(player.position.x * 2f, 0, -5f), new Vector3(264f, 35, -5), progress);
                machineSound.volume = progress / 4;
            }

            if (player.position.x > threshold2)
            {
                cam.orthographicSize = Mathf.SmoothDamp(cam.orthographicSize, targetOrthoSize, ref orthoSizeVelocity, 1f);
            }

            // Pins this object to the camera's left edge (camera x minus half-width) at y 180.
            transform.position = new Vector3(cam.transform.position.x - cam.orthographicSize * cam.aspect, 180, 0);
            cam.transform.localPosition = Vector3.SmoothDamp(cam.transform.localPosition, targetCamPos, ref velocity, 1f);
        }
    }

    [System.Serializable]
    private struct checkpoint
    {
        public float xPos;
        public Vector2 newSpawnPos;
    }
}
