/*
 * Plays music and sound effects, looked up by name, through one shared instance that survives
 * scene loads. Awake creates one music AudioSource and a pool of five effect sources. PlaySound
 * moves a source from the unused list to the used list, and Update returns it once it stops.
 * Update also handles the end of a track, the fade-in started by PlayMusic, and a random 30 to 60
 * second silence before ChooseSong starts a new track. Final volumes are the SettingsManager
 * volume times each file's own Volume.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider soundSlider;

    private static SoundManager _instance;
    public static SoundManager Instance { get { return _instance; } }

    public List<SoundFile> soundFiles = new List<SoundFile>();
    public List<SoundFile> musicFiles = new List<SoundFile>();

    private List<SoundSource> usedSources = new List<SoundSource>();
    private List<SoundSource> unusedSources = new List<SoundSource>();

    public bool LoopMusic = false;
    private SoundSource musicSource;

    private float fadeTime;
    private float fadeElapsed;

    private bool fadeIn = false;
    private SoundFile nextSong;

    private float delayTime;
    private float delayElapsed;
    private bool delaying = false;

    private float destVolume;

    private bool isStarting = true;

    public float SoundVolume { get { return SettingsManager.SoundVolume; } }
    public float MusicVolume { get { return SettingsManager.MusicVolume; } }

    public delegate void MusicFinished();
    public static MusicFinished OnMusicFinished;

    private void Awake()
    {
        // A second manager destroys itself. Disabling it keeps its Start and Update from running
        // before the deferred Destroy takes effect.
        if (_instance != null)
        {
            Destroy(gameObject);
            enabled = false;
            return;
        }

        _instance = this;

        musicSource = new SoundSource();
        musicSource.Source = gameObject.AddComponent<AudioSource>();

        for (int i = 0; i < 5; ++i)
        {
            SoundSource source = new SoundSource();
            source.CurrentFile = null;
            source.Source = gameObject.AddComponent<AudioSource>();

            unusedSources.Add(source);
        }
    }

    private void Start()
    {
        DontDestroyOnLoad(this);

        PlayMusic("Title");

        if (musicSlider != null)
            musicSlider.value = MusicVolume;

        if (soundSlider != null)
            soundSlider.value = SoundVolume;

        // The slider values above are set while isStarting is true, so SetSoundVolume plays no
        // preview sound for them.
        isStarting = false;
    }

    public void Update()
    {
        // Walks backwards so that RemoveAt does not skip the next entry. A stopped source drops
        // its file and goes back to the pool.
        for (int i = usedSources.Count - 1; i >= 0; --i)
        {
            if (!usedSources[i].Source.isPlaying)
            {
                usedSources[i].CurrentFile = null;

                unusedSources.Add(usedSources[i]);
                usedSources.RemoveAt(i);
            }
        }

        // When a track ends and looping is on, the same clip restarts. Otherwise the file is
        // cleared and OnMusicFinished subscribers are notified.
        if (!musicSource.Source.isPlaying && musicSource.CurrentFile != null)
        {
            if (LoopMusic)
            {
                musicSource.Source.Play();
            }
            else
            {
                musicSource.CurrentFile = null;
                OnMusicFinished?.Invoke();
            }
        }

        if (fadeIn)
        {
            fadeElapsed += Time.deltaTime;

            // Linear fade from 0 to destVolume. For example, with fadeTime 1 and 0.25 s elapsed,
            // the volume is a quarter of destVolume.
            musicSource.Source.volume = Mathf.Lerp(0, destVolume, Mathf.Clamp01(fadeElapsed / fadeTime));

            if (fadeElapsed > fadeTime)
            {
                fadeIn = false;
            }
        }

        // Any silence, including the frame a non-looping track ends, starts one random 30 to 60
        // second wait. PlayMusic clears delaying, so starting a track cancels the wait.
        if (!delaying && !musicSource.Source.isPlaying)
        {
            delayElapsed = 0.0f;

            delayTime = Random.Range(30.0f, 60.0f);
            delaying = true;
        }

        if (delaying)
        {
            delayElapsed += Time.deltaTime;

            if (delayElapsed > delayTime)
            {
                delaying = false;
                ChooseSong();
            }
        }
    }

    public void UpdateSoundVolume()
    {
        SetSoundVolume(soundSlider.value);
    }

    public void UpdateMusicVolume()
    {
        SetMusicVolume(musicSlider.value);
    }

    public void SetSoundVolume(float volume)
    {
        SettingsManager.SoundVolume = volume;

        for (int i = 0; i < usedSources.Count; ++i)
        {
            // Used sources always carry the file set in PlaySound, so each one is rescaled at once
            // to the new volume times its file's Volume.
            usedSources[i].Source.volume = volume * usedSources[i].CurrentFile.Volume;
        }

        if (!isStarting)
            PlaySound("Pew");
    }

    public void SetMusicVolume(float volume)
    {
        SettingsManager.MusicVolume = volume;

        if (musicSource.CurrentFile == null)
            return;

        // During a fade only the target changes, so the fade carries on toward the new level.
        if (fadeIn)
            destVolume = volume * musicSource.CurrentFile.Volume;
        else
            musicSource.Source.volume = volume * musicSource.CurrentFile.Volume;
    }

    public void PlaySound(string name)
    {
        SoundSource source;

        // Takes the first pooled source. When the pool is empty, a new AudioSource is added, so
        // the pool can grow beyond five.
        if (unusedSources.Count > 0)
        {
            source = unusedSources[0];
            unusedSources.RemoveAt(0);
        }
        else
        {
            source = new SoundSource();

            source.Source = gameObject.AddComponent<AudioSource>();
        }

        foreach (SoundFile soundFile in soundFiles)
        {
            if (soundFile.Name == name)
            {
                source.CurrentFile = soundFile;
                source.Source.clip = soundFile.audioClip;

                source.Source.volume = SettingsManager.SoundVolume * soundFile.Volume;
                source.Source.loop = false;
                source.Source.Play();
                usedSources.Add(source);
                return;
            }
        }

        // No file matched the name, so the source, even a newly added one, joins the unused pool
        // and nothing plays.
        unusedSources.Add(source);
    }

    public void ChooseSong(List<string> disallow = null)
    {
        // There is nothing to pick when there is no music, or when disallow is as long as the
        // music list. A list that long rules out every track if the names are distinct.
        if (musicFiles.Count == 0 || (disallow != null && disallow.Count == musicFiles.Count))
        {
            return;
        }

        int index = Random.Range(0, musicFiles.Count);

        // Draws again at random until the chosen track's name is not in disallow. The chosen track
        // fades in over one second.
        while (disallow != null && disallow.Contains(musicFiles[index].Name))
        {
            index = Random.Range(0, musicFiles.Count);
        }

        PlayMusic(musicFiles[index].Name, true, 1.0f);
    }

    /// <summary>
    /// Returns false and leaves the current music alone when no file has this name. On a match, the
    /// clip restarts from the beginning.
    /// </summary>
    public bool PlayMusic(string name, bool fade = false, float time = 0.1f)
    {
        foreach (SoundFile musicFile in musicFiles)
        {
            if (musicFile.Name == name)
            {
                musicSource.CurrentFile = musicFile;
                musicSource.Source.clip = musicFile.audioClip;
                musicSource.Source.volume = SettingsManager.MusicVolume * musicFile.Volume;

                musicSource.Source.loop = false;
                musicSource.Source.Play();
                delaying = false;

                // With a fade, the clip starts at volume 0 and Update raises it to destVolume over
                // time seconds.
                if (fade)
                {
                    fadeIn = true;
                    fadeTime = time;
                    fadeElapsed = 0.0f;

                    destVolume = SettingsManager.MusicVolume * musicFile.Volume;
                    musicSource.Source.volume = 0.0f;
                }

                return true;
            }
        }

        return false;
    }
}

[System.Serializable]
public class SoundFile
{
    public string Name;
    public AudioClip audioClip;
    public float Volume = 1.0f;
}

/// <summary>
/// Pairs an AudioSource with the file it is playing. CurrentFile is null while the source is pooled
/// or the music is idle.
/// </summary>
public class SoundSource
{
    public AudioSource Source;
    public SoundFile CurrentFile;
}
