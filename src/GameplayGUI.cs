/*
 * A serializable holder for a GUI attach point, its prefabs and their runtime instances.
 */
using UnityEngine;

[System.Serializable]
public class GameplayGUI
{
    public Transform attachPoint;
    public GameObject[] objects;
    internal GameObject[] objectInstances;
    internal WeltadexGameplayGUIHealthBar health;
}
