/*
 * Component that holds the player's start position for a level.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour
{
    public Vector2 PlayerStart;
}
