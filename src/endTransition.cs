/*
 * At start, shows either the fragment or the door. A save marked complete shows the door and hides
 * the fragment; otherwise the fragment shows and the door is hidden.
 */
using UnityEngine;

public class endTransition : MonoBehaviour
{
    [SerializeField]
    private GameObject fragment;

    [SerializeField]
    private GameObject door;

    void Start()
    {
        if(saveManager.isComplete())
        {
            fragment.SetActive(false);
            door.SetActive(true);
        }
        else
        {
            fragment.SetActive(true);
            door.SetActive(false);
        }
    }
}
