/*
 * Prints "Achievement Get" whenever a Player-tagged collider hits this object.
 */
using TMPro;
using UnityEngine;

public class OOBAchievement : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision) 
    {
        if (collision.collider.tag == "Player") 
        {
            print("Achievement Get");
        }
    }
}
