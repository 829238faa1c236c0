/*
 * Holds one key binding each for moving, swinging in four directions, using a ladder and jumping.
 */
using UnityEngine;

public class Keyset
{
    public KeyCode Left;
    public KeyCode Right;
    public KeyCode Up;
    public KeyCode Down;
    public KeyCode SwingLeft;
    public KeyCode SwingRight;
    public KeyCode SwingUp;
    public KeyCode SwingDown;
    public KeyCode Ladder;
    public KeyCode Jump;
}
