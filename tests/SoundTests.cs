/*
 * Drives the game through the GameTest harness, where Run issues console-style commands and frame
 * advances, then inspects the sound manager's AudioSource and the current keyset to check music
 * fades, song changes, volume sliders and keyboard presets.
 */
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
    /// <summary>
    /// Reads the component afresh on each access, so assertions see the current clip and volume.
    /// </summary>
    private AudioSource Music
    {
        get { return scene.SoundManager.GetComponent<AudioSource>(); }
    }

    [Fact]
    public void LevelMusicFadesInAndANewSongFollowsAnEndedOne()
    {
        // The title song ends at 10 s; the level's song starts inside the wait that follows and
        // still plays to its own end.
        Run("frames 1950", "start", "frames 2");
        Assert.Equal("Caverns", Music.clip.name);
        // Two frames after start the fade-in has only begun, so the volume is low but above zero.
        Assert.InRange(Music.volume, 0.01f, 0.2f);
        Run("frames 50");
        Assert.Equal(0.8f, Music.volume, 3);

        Run("frames 780");
        Assert.False(Music.isPlaying);
        int silent = 0;
        // Counts silent frames until the next song starts, capped at 4000 so the loop always ends.
        while (!Music.isPlaying && silent < 4000) {
            Run("frames 1");
            silent++;
        }
        // The silence must last between 29.4 s (30 s less 2%) and 60 s.
        Assert.InRange(silent * Program.FrameTime, 30f - (30 * 0.02f), 60f);
    }

    [Fact]
    public void SlidersSetTheVolumesAndTheSoundSliderPlaysASample()
    {
        Assert.False(Playing("Pew"));
        string status = Run("music 0.25", "sound 0.5", "status");
        Assert.Contains("sound 0.5 music 0.25", status);
        Assert.Equal(0.25f, Music.volume, 3);
        Assert.True(Playing("Pew"));
    }

    [Fact]
    public void UnknownSoundAndMusicNamesPlayNothing()
    {
        SoundManager.Instance.PlaySound("NoSuchSound");
        Assert.False(SoundManager.Instance.PlayMusic("NoSuchSong"));
        Assert.Equal("Title", Music.clip.name);
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>()) {
            // Only the music source may still play, so the unknown sound started nothing.
            Assert.True(source == Music || !source.isPlaying);
        }
    }

    [Fact]
    public void KeyboardPresetsSwitchBetweenQwertyAndAzerty()
    {
        Assert.Contains("keys Azerty", Run("azerty", "status"));
        Assert.Equal(KeyCode.Q, SettingsManager.CurrentKeyset.Left);
        Assert.Equal(KeyCode.Z, SettingsManager.CurrentKeyset.Up);
        Assert.Contains("keys Qwerty", Run("qwerty", "status"));
        Assert.Equal(KeyCode.A, SettingsManager.CurrentKeyset.Left);
    }
}
