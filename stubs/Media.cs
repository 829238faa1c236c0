// Stand-in for Unity's rendering, audio device and UI: values are only held, and an AudioSource plays
// for its clip's length in frame time. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D and Sprite.Create keep none of their arguments, so no sprite here has pixels, a
    /// size or a pivot.
    /// </summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        private float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
            Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "play {0} {1:0.##}", clip?.name, volume));
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) {
                return;
            }
            time += deltaTime;
            if (time >= clip.length) {
                time = loop ? time - clip.length : 0f;
                isPlaying = loop;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Slider : MonoBehaviour
    {
        private float current;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return current; }
            // There is no clamping here, unlike Unity's Slider, which keeps value within minValue
            // and maxValue, 0 to 1 by default.
            set {
                if (current != value) {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
