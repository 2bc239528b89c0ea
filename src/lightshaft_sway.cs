/*
 * Sways the object left and right around offset in a sine wave of amplitude swayFactor.
 */
using UnityEngine;

public class lightshaft_sway : MonoBehaviour
{
    void Update()
    {
        transform.localPosition = offset + new Vector3(Mathf.Sin(Time.time * swayMod) * swayFactor, 0, 0);
    }

    [SerializeField] private float swayFactor = 0.5f, swayMod = 0.5f;
    [SerializeField] private Vector3 offset = Vector3.zero;
}
