/*
 * Holds global settings in static fields: the active key bindings, which layout they came from,
 * and sound and music volumes that default to 1. The static constructor applies the QWERTY layout,
 * so CurrentKeyset is filled before its first read. SoundManager reads these volumes and writes
 * them when they change.
 */
using UnityEngine;

public static class SettingsManager
{
    public static Keyset CurrentKeyset;
    public static KeySets Keyset;
    public static float SoundVolume = 1.0f;
    public static float MusicVolume = 1.0f;

    static SettingsManager()
    {
        SetQwertyKeys();
    }

    /// <summary>
    /// Builds a fresh binding set. Only Left (Q) and Up (Z) differ from QWERTY, matching where
    /// those keys sit on an AZERTY keyboard.
    /// </summary>
    public static void SetAzertyKeys()
    {
        CurrentKeyset = new Keyset();

        CurrentKeyset.Left = KeyCode.Q;
        CurrentKeyset.Right = KeyCode.D;
        CurrentKeyset.Up = KeyCode.Z;
        CurrentKeyset.Down = KeyCode.S;

        CurrentKeyset.SwingLeft = KeyCode.LeftArrow;
        CurrentKeyset.SwingRight = KeyCode.RightArrow;
        CurrentKeyset.SwingUp = KeyCode.UpArrow;
        CurrentKeyset.SwingDown = KeyCode.DownArrow;

        CurrentKeyset.Ladder = KeyCode.L;
        CurrentKeyset.Jump = KeyCode.Space;

        Keyset = KeySets.Azerty;
    }

    public static void SetQwertyKeys()
    {
        CurrentKeyset = new Keyset();

        CurrentKeyset.Left = KeyCode.A;
        CurrentKeyset.Right = KeyCode.D;
        CurrentKeyset.Up = KeyCode.W;
        CurrentKeyset.Down = KeyCode.S;

        CurrentKeyset.SwingLeft = KeyCode.LeftArrow;
        CurrentKeyset.SwingRight = KeyCode.RightArrow;
        CurrentKeyset.SwingUp = KeyCode.UpArrow;
        CurrentKeyset.SwingDown = KeyCode.DownArrow;

        CurrentKeyset.Ladder = KeyCode.L;
        CurrentKeyset.Jump = KeyCode.Space;

        Keyset = KeySets.Qwerty;
    }
}
