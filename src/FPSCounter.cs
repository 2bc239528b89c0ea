/*
 * Shows the frame time and FPS in a corner, moving the smoothed unscaled delta 10% toward each new
 * frame's value.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Update()
    {
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 200, 20), string.Format("{0:0.0} ms ({1:0} fps)", deltaTime * 1000f, 1f / deltaTime));
    }
}
