/*
 * Removes this object at start unless the save reports the DLC.
 */
using UnityEngine;

public class UIDLCImg : MonoBehaviour
{
    private void Start()
    {
        if(!saveManager.getDLC())
            Destroy(gameObject);
    }
}
