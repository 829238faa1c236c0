/*
 * Serializable level description: a prefab or a file name as its source, plus the name of its
 * music track.
 */
using UnityEngine;

[System.Serializable]
public struct Level
{
    public enum LevelType
    {
        Prefab,
        File
    }

    public LevelType Type;
    public GameObject Prefab;
    public string filename;
    public string musicName;
}
