/*
 * Shared base for the test classes. The constructor clears the engine, fixes QWERTY keys and full
 * volumes, records quitting in the quit flag and starts the program. Dispose unhooks that handler,
 * releases every key and zeroes the mouse, because input is static and would otherwise carry into
 * the next test. The assembly attribute runs tests one at a time for the same reason of shared
 * static state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh scene from the example and drives it with the example's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Scene scene;
    protected bool quit;
    /// <summary>
    /// Kept so that the same delegate can be removed in Dispose.
    /// </summary>
    private readonly Action onQuit;

    protected GameTest()
    {
        Engine.Clear();
        SettingsManager.SetQwertyKeys();
        SettingsManager.SoundVolume = 1f;
        SettingsManager.MusicVolume = 1f;
        onQuit = () => quit = true;
        Application.quitting += onQuit;
        scene = Program.Start();
    }

    public void Dispose()
    {
        Application.quitting -= onQuit;
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
            Input.SetKey(key, false);
        }
        Input.mousePosition = Vector3.zero;
    }

    protected string Run(params string[] lines)
    {
        // The outputs of all commands are joined in order, so an assertion can match text from any
        // of them.
        return string.Concat(lines.Select(line => Program.Run(scene, line)));
    }

    /// <summary>
    /// Starts level 1 and waits out its fade-in.
    /// </summary>
    protected void StartLevel()
    {
        Run("start", "frames 102");
    }

    protected Vector2 PlayerPosition
    {
        get { return scene.Player.transform.position; }
    }

    protected void Place(float x, float y)
    {
        scene.Player.transform.position = new Vector3(x, y, 0f);
    }

    protected bool Playing(string clip)
    {
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
            if (source.isPlaying && source.clip.name == clip) {
                return true;
            }
        }
        return false;
    }

    protected string Animation(Component c)
    {
        return c.GetComponent<SpriteAnimationController>().CurrentAnimation();
    }

    protected GameObject Tile(int x, int y)
    {
        // Only the level controller's first child is searched. A tile matches when it lies within
        // 0.01 of the whole-number coordinates, and the method returns null when no tile is there.
        Transform level = scene.LevelController.transform.GetChild(0);
        for (int i = 0; i < level.childCount; i++) {
            Transform t = level.GetChild(i);
            if (Math.Abs(t.position.x - x) < 0.01f && Math.Abs(t.position.y - y) < 0.01f) {
                return t.gameObject;
            }
        }
        return null;
    }
}
