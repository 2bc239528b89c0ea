/*
 * Shows a tutorial sprite, choosing the keyboard or controller art. showWalkTut and showChangeTut
 * pick the sprite and fade it in by raising alpha each frame. They then wait for the matching
 * action: horizontal player velocity for walking, or the HorizontalTime axis for changing. After
 * that action and one more second, fadeOut hides the sprite. Every step writes the colour as white
 * with the new alpha, so any tint is replaced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialUI : MonoBehaviour
{

    public Sprite keyboard_move;
    public Sprite keyboard_change;
    public Sprite controller_move;
    public Sprite controller_change;

    /// <summary>
    /// When true, the controller sprites are used instead of the keyboard ones.
    /// </summary>
    private bool usingController = false;

    private SpriteRenderer render;
    // Start is called before the first frame update
    void Start()
    {
        render = GetComponent<SpriteRenderer>();
    }
    public void showWalkTut()
    {
        if (usingController)
        {
            render.sprite = controller_move;
        }
        else
        {
            render.sprite = keyboard_move;
        }
        StartCoroutine(fadeInAndWaitForMovement());
    }

    IEnumerator fadeInAndWaitForMovement()
    {
        while (render.color.a < 1)
        {
            // Alpha rises by deltaTime, so the fade-in takes about one second.
            render.color = new Color(1, 1, 1, render.color.a + Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // The last step can overshoot, so alpha is set to exactly 1.
        render.color = new Color(1, 1, 1, 1);

        Rigidbody2D rigidbody = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();

        // Waits for the player to actually move faster than 0.1 horizontally, in either direction.
        yield return new WaitUntil(() => Mathf.Abs(rigidbody.velocity.x) > 0.1f);

        yield return new WaitForSeconds(1);

        StartCoroutine(fadeOut());
    }

    public void showChangeTut()
    {
        if (usingController)
        {
            render.sprite = controller_change;
        }
        else
        {
            render.sprite = keyboard_change;
        }
        StartCoroutine(fadeInAndWaitForChange());
    }

    IEnumerator fadeInAndWaitForChange()
    {
        // Waits two seconds before this tutorial appears.
        yield return new WaitForSeconds(2);

        while (render.color.a < 1)
        {
            render.color = new Color(1, 1, 1, render.color.a + Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        render.color = new Color(1, 1, 1, 1);

        Rigidbody2D rigidbody = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();

        // This waits on raw input, not on physics.
        yield return new WaitUntil(() => Mathf.Abs(Input.GetAxis("HorizontalTime")) > 0.1f);

        yield return new WaitForSeconds(1);

        StartCoroutine(fadeOut());
    }

    IEnumerator fadeOut()
    {
        while (render.color.a > 0)
        {
            render.color = new Color(1, 1, 1, render.color.a - Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // The last step can go below zero, so alpha is set to exactly 0.
        render.color = new Color(1, 1, 1, 0);
    }
}
