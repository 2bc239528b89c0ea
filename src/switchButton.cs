/*
 * Floor button that, when the player enters its trigger, toggles the linked platforms, flips its
 * red light and syncs every object tagged Button to the new state. After that it ignores the
 * player until they leave, get off the ground or wait briefly, and then land again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class switchButton : MonoBehaviour
{
    [SerializeField] private manualPlatSwitch[] platformScripts;

    private bool canGo = true;
    private bool checkingGround;

    private readonly bool initState = true;
    private bool state = true;
    private GameObject redLight;
    private GameObject[] otherButtons;

    private AudioSource sound;

    private void Start()
    {
        sound = GetComponent<AudioSource>();
        redLight = transform.GetChild(0).gameObject;
        redLight.SetActive(initState);
    }


    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (canGo && collider.name == "Player")
        {
            for (var i = 0; i < platformScripts.Length; i++) platformScripts[i].toggleState();
            // changeState fills otherButtons on first use, so it has to run before the loop below
            // reads that array.
            changeState(!state);
            sound.Play();
            for (var i = 0; i < otherButtons.Length; i++) otherButtons[i].GetComponent<switchButton>().changeState(state);
            // Stays locked until WaitForPlayerGrounded re-arms it after the player exits.
            canGo = false;
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.name == "Player" && !checkingGround)
        {
            StopAllCoroutines();
            StartCoroutine(WaitForPlayerGrounded(collider.GetComponent<PlayerMovement>()));
        }
    }

    private IEnumerator WaitForPlayerGrounded(PlayerMovement player)
    {
        checkingGround = true;
        var startTime = Time.time;
        // Waits until the player is airborne or 0.2 seconds (200/1000) pass, so that walking off
        // the button still re-arms it once the player is grounded.
        yield return new WaitUntil(() => !player.isGrounded() || Time.time > startTime + 200.0f / 1000);
        yield return new WaitUntil(() => player.isGrounded());
        canGo = true;
        checkingGround = false;
    }

    public void reset()
    {
        for (var i = 0; i < platformScripts.Length; i++)
        {
            platformScripts[i].resetState();
            changeState(initState);
        }
    }

    public void changeState(bool newState)
    {
        state = newState;
        redLight.SetActive(newState);
        if (otherButtons == null) otherButtons = GameObject.FindGameObjectsWithTag("Button");
    }
}
