/*
 * Declares a component with no members, limited to one per GameObject.
 */
using UnityEngine;
using Steamworks;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
}
