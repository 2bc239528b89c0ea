using UnityEngine;

public class EnergyBall : MonoBehaviour
{
    // Set by the emitter: the direction (units per second), one band's height and the band count.
    public Vector3 dir;
    public float offset;
    public int levels;

    private Vector3 spawnPos;

    void Start()
    {
        spawnPos = transform.position;
    }

    void Update()
    {
        transform.position += dir * Time.deltaTime;
        // Gone once it has travelled past every band.
        if (Vector3.Distance(transform.position, spawnPos) > offset * levels)
            Destroy(gameObject);
    }
}
