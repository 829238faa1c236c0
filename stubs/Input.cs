// Stand-in for Unity's Input, Time, Screen, Application, Debug and Resources: not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps held and just-pressed key sets that the host fills through SetKey and EndFrame clears;
    /// KeyCode values here count from zero in order, so unlike Unity's they are not key codes.
    /// </summary>
    public enum KeyCode
    {
        A,
        D,
        L,
        Q,
        S,
        W,
        Z,
        Space,
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        LeftControl,
        LeftAlt,
        Mouse0,
        Mouse1
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        private static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]> {
            { "Jump", new[] { KeyCode.Space } },
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } }
        };

        public static Vector3 mousePosition = Vector3.zero;

        /// <summary>
        /// Host call: holds or lets go of a key.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) {
                pressed.Add(key);
            }
            else if (!down) {
                held.Remove(key);
            }
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        public static float GetAxis(string axisName)
        {
            // axisName is ignored: any axis gives the raw arrow or A/D value of -1, 0 or 1, unlike
            // Unity, which reads the named axis from its input settings and smooths keyboard
            // input.
            float value = 0f;
            if (held.Contains(KeyCode.RightArrow) || held.Contains(KeyCode.D)) {
                value += 1f;
            }
            if (held.Contains(KeyCode.LeftArrow) || held.Contains(KeyCode.A)) {
                value -= 1f;
            }
            return value;
        }

        public static bool GetButton(string buttonName)
        {
            return Array.Exists(buttons[buttonName], held.Contains);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return Array.Exists(buttons[buttonName], pressed.Contains);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static bool isPlaying { get { return true; } }

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception.StackTrace?.Split('\n')[0]);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = path } : null;
        }
    }
}
