using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the host's part: builds the scene, then reads one command a line and steps 0.02 s frames.
/// </summary>
public static class Program
{
    public const float FrameTime = 0.02f;

    private static int frame;

    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Scene scene = Start();
        string line;
        while (!quit && (line = Console.ReadLine()) != null) {
            Console.Out.Write(Run(scene, line));
        }
    }

    /// <summary>
    /// Builds the scene and runs its first frame, the one that shows the menu.
    /// </summary>
    public static Scene Start()
    {
        Scene scene = Scene.Build();
        UnityEngine.Random.InitState(1);
        Screen.SetResolution(1000, 500, false);
        frame = 0;
        Frames(1);
        return scene;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++) {
            Engine.Step(FrameTime);
            frame++;
        }
    }

    /// <summary>
    /// Carries out one command line and returns what it prints.
    /// </summary>
    public static string Run(Scene scene, string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) {
            return "";
        }
        try {
            switch (words[0]) {
                case "start": scene.GameManager.StartGame(); return "";
                case "menu": scene.GameManager.Menu(); return "";
                case "exit": scene.GameManager.ExitGame(); return "";
                case "press":
                case "release":
                    for (int i = 1; i < words.Length; i++) {
                        if (!Enum.TryParse(words[i], out KeyCode key)) {
                            return "unknown key " + words[i] + "\n";
                        }
                        Input.SetKey(key, words[0] == "press");
                    }
                    return "";
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f); return "";
                case "frames": Frames(int.Parse(words[1])); return Status(scene);
                case "sound": scene.SoundSlider.value = Number(words[1]); return "";
                case "music": scene.MusicSlider.value = Number(words[1]); return "";
                case "qwerty": SettingsManager.SetQwertyKeys(); return "";
                case "azerty": SettingsManager.SetAzertyKeys(); return "";
                case "load": scene.LevelController.LoadLevel(words[1]); return "";
                case "next": scene.LevelController.NextLevel(); return "";
                case "status": return Status(scene);
            }
        }
        catch (Exception e) when (!(e is FormatException || e is IndexOutOfRangeException)) {
            Debug.LogException(e);
            return "";
        }
        catch (Exception) {
            return "bad arguments: " + line + "\n";
        }
        return "unknown command: " + words[0] + "\n";
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    public static string Status(Scene scene)
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine(F("frame {0} time {1:0.00}", frame, frame * FrameTime));
        s.AppendLine("canvas " + (scene.MenuCanvas.activeSelf ? "menu" : scene.GameCanvas.activeSelf ? "game" : "none"));
        Transform levels = scene.LevelController.transform;
        s.AppendLine(F("level {0} fade {1:0.00} {2:0.00}", levels.childCount > 0 ? levels.GetChild(levels.childCount - 1).name : "none",
            scene.Windows[0].color.a, scene.Windows[1].color.a));
        PlayerController p = scene.Player;
        s.AppendLine(F("player {0} hp {1} gun {2} window {3} anim {4}", p.transform.position, p.hitPoints, p.HasGun ? "yes" : "no",
            p.gunWindow, p.GetComponent<SpriteAnimationController>().CurrentAnimation()));
        foreach (EnemyController e in UnityEngine.Object.FindObjectsOfType<EnemyController>()) {
            s.AppendLine(F("enemy {0} {1} hp {2}{3}", e.name, e.transform.position, e.hitPoints, e.isDying ? " dying" : ""));
        }
        List<string> shots = new List<string>();
        foreach (Projectile shot in UnityEngine.Object.FindObjectsOfType<Projectile>()) {
            shots.Add(shot.name + " " + shot.transform.position);
        }
        s.AppendLine("projectiles " + shots.Count + (shots.Count > 0 ? ": " + string.Join(", ", shots) : ""));
        if (Tutorial.textObject != null && Tutorial.textObject.activeInHierarchy) {
            s.AppendLine("tutorial: " + Tutorial.textField.text);
        }
        s.AppendLine("hit bar " + Dots(scene.HitBar.gameObject, scene.HitBar.hitDots));
        BossHitBar bossBar = UnityEngine.Object.FindObjectOfType<BossHitBar>();
        if (bossBar != null) {
            s.AppendLine("boss bar " + Dots(bossBar.gameObject, bossBar.hitDots));
        }
        AudioSource music = scene.SoundManager.GetComponent<AudioSource>();
        s.AppendLine(F("music {0} {1:0.00}", music.isPlaying ? music.clip.name : "none", music.volume));
        s.AppendLine(F("keys {0} sound {1:0.##} music {2:0.##}", SettingsManager.Keyset, SettingsManager.SoundVolume, SettingsManager.MusicVolume));
        return s.ToString();
    }

    private static string Dots(GameObject bar, GameObject[] dots)
    {
        if (!bar.activeInHierarchy) {
            return "hidden";
        }
        int lit = 0;
        foreach (GameObject dot in dots) {
            lit += dot.activeSelf ? 1 : 0;
        }
        return lit + "/" + dots.Length;
    }

    private static string F(string format, params object[] args)
    {
        return string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
