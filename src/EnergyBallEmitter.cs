/*
 * Every interval seconds, spawns an EnergyBall prefab in the last screen of the level. The ball's
 * direction comes from this object's rotation, and it receives the screen height and the screen
 * count from levelData. die() stops further spawns.
 */
using UnityEngine;

public class EnergyBallEmitter : MonoBehaviour
{
    [SerializeField]
    private float interval = 2.0f;

    [SerializeField]
    private GameObject energyBall;

    private float timer;

    private levelData ld;

    private bool isDying = false;
    void Start()
    {
        timer = Time.time + interval;
        ld = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
    }

    private void FixedUpdate()
    {
        if (isDying)
        {
            return;
        }

        if (timer < Time.time)
        {
            // Maps this emitter's height into the last screen: with levelDist.y 10, lastScreen 3
            // and y 12, the ball spawns at 30+((12+5)%10)-5 = 32.
            EnergyBall ball = Instantiate(energyBall, new Vector3(transform.position.x,ld.levelDist.y*ld.lastScreen+((transform.position.y+5)%ld.levelDist.y)-5, transform.position.z), Quaternion.identity).GetComponent<EnergyBall>();
            ball.dir = transform.rotation * Vector3.right * 1;
            ball.offset = ld.levelDist.y;
            ball.levels = ld.lastScreen;
            timer = Time.time + interval;
        }
    }

    public void die()
    {
        isDying = true;
    }
}
