/*
 * Serializable pairing of one character with the prefab it maps to.
 */
using UnityEngine;

[System.Serializable]
public struct LevelPrefabMap
{
    public char Character;
    public GameObject Prefab;
}
