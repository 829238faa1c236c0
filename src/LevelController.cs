/*
 * Loads levels one at a time and runs the transitions between them as a small state machine in
 * Update. ResetLevel and NextLevel start a fade-out, while StartLevel goes straight to loading.
 * The Loading state calls LoadLevel, which clears the enemies, projectiles and old level root,
 * then builds the new level from a text resource or a prefab. Setup of every IEnemySetup queued in
 * NeedSetup runs on the first fading-in frame. DoUpdates is dropped when a transition starts and
 * raised when the fade-in completes, which pauses the player and projectiles in between.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
    public static LevelController Instance;
    /// <summary>
    /// Other scripts skip their Update while this is false; it stays false from ResetLevel,
    /// StartLevel or NextLevel until the fade-in finishes.
    /// </summary>
    public static bool DoUpdates = true;
    /// <summary>
    /// Filled while a level is built and emptied once the fade-in has run each entry's Setup;
    /// LoadLevel also clears it before building, so no entry from a previous level survives.
    /// </summary>
    public static List<IEnemySetup> NeedSetup = new List<IEnemySetup>();

    [SerializeField]
    private Transform player;

    [SerializeField]
    private List<Level> levels = new List<Level>();

    [SerializeField]
    private GameObject holderPrefab;

    [SerializeField]
    private RawImage[] FadePanels;

    [SerializeField]
    private float levelFadeTime = 2f;

    [SerializeField]
    private GameObject Platform;

    [SerializeField]
    private GameObject PlatformLeftEnd;

    [SerializeField]
    private GameObject PlatformRightEnd;

    [SerializeField]
    private GameObject WallAboveFloor;

    [SerializeField]
    private GameObject WallBelowFloor;

    [SerializeField]
    private GameObject Wall;

    /// <summary>
    /// Start forces this to Waiting, which has no case in Update, so nothing happens until
    /// StartLevel, ResetLevel or NextLevel moves it on.
    /// </summary>
    [SerializeField]
    private LevelState levelState = LevelState.FadingIn;

    /// <summary>
    /// Seconds spent in the current fade; reset to 0 only when a fade completes.
    /// </summary>
    private float fadeElapsed = 0f;

    [SerializeField]
    private List<LevelPrefabMap> prefabs;

    /// <summary>
    /// Root of the current level, a child of this controller; destroyed and replaced on every load.
    /// </summary>
    private GameObject levelData = null;

    [SerializeField]
    private int levelNum = 0;

    enum LevelState
    {
        Waiting,
        FadingIn,
        FadingOut,
        Loading,
        Playing
    }

    // Start is called before the first frame update
    void Start()
    {
        levelState = LevelState.Waiting;
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        switch (levelState) {
            case LevelState.Playing:
                break;

            case LevelState.FadingIn:
                // Setup runs here, on the first frame after LoadLevel has placed everything,
                // rather than while tiles are being created.
                if (NeedSetup.Count > 0) {
                    foreach (IEnemySetup enemySetup in NeedSetup) {
                        enemySetup.Setup();
                    }
                    NeedSetup.Clear();
                }

                fadeElapsed += Time.deltaTime;
                // Example: with levelFadeTime 2, the panels' alpha is 0.25 half a second into the
                // fade; Clamp01 holds it at 1 when the last frame overshoots.
                float fadeAmount = Mathf.Clamp01(fadeElapsed / levelFadeTime);
                foreach (RawImage rawImage in FadePanels) {
                    rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, fadeAmount);
                }

                if (fadeElapsed >= levelFadeTime) {
                    fadeElapsed = 0f;
                    levelState = LevelState.Playing;
                    // DoUpdates is turned back on only here, so other scripts stay frozen through
                    // the whole load and fade-in.
                    DoUpdates = true;
                }
                break;

            case LevelState.FadingOut:
                fadeElapsed += Time.deltaTime;
                // Mirror of the fade-in: half a second into a 2 s fade-out the alpha is 0.75.
                fadeAmount = 1f - Mathf.Clamp01(fadeElapsed / levelFadeTime);
                foreach (RawImage rawImage in FadePanels) {
                    rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, fadeAmount);
                }

                if (fadeElapsed >= levelFadeTime) {
                    fadeElapsed = 0f;
                    levelState = LevelState.Loading;
                    DoUpdates = false;
                }
                break;

            case LevelState.Loading:
                // LoadLevel runs once, and then the state moves straight on to the fade-in.
                LoadLevel();
                levelState = LevelState.FadingIn;
                break;
        }
    }

    public void ResetLevel()
    {
        DoUpdates = false;
        levelState = LevelState.FadingOut;
    }

    public void StartLevel()
    {
        DoUpdates = false;
        // Past the last level the application quits instead of loading; otherwise loading starts
        // with no fade-out.
        if (levelNum >= levels.Count) {
            Application.Quit();
            return;
        }
        levelState = LevelState.Loading;
    }

    public void NextLevel()
    {
        DoUpdates = false;
        levelNum++;
        // Running past the last level wraps levelNum to 0 and hands over to the game menu; this
        // return leaves levelState unchanged and DoUpdates false.
        if (levelNum >= levels.Count) {
            levelNum = 0;
            GameManager.Instance.Menu();
            return;
        }
        levelState = LevelState.FadingOut;
    }

    /// <summary>
    /// Replaces the holder with an instance of the current level's prefab. It places the player at
    /// the prefab's LevelInfo start, or at (1, 1, 0) when there is none, and has every
    /// PlatformChooser in the scene pick its sprite again.
    /// </summary>
    private void LoadPrefabLevel(GameObject go)
    {
        if (levelData != null) {
            // Destroy only works in play mode, so outside it the object is removed with
            // DestroyImmediate.
            if (Application.isPlaying) {
                Destroy(levelData);
            }
            else {
                DestroyImmediate(levelData);
            }
        }

        levelData = Instantiate(levels[levelNum].Prefab, Vector3.zero, Quaternion.identity, this.transform);

        LevelInfo info = levelData.GetComponent<LevelInfo>();

        if (info != null) {
            player.position = info.PlayerStart;
        }
        else {
            player.position = new Vector3(1f, 1f, 0f);
        }

        PlatformChooser[] objects = GameObject.FindObjectsOfType<PlatformChooser>();
        foreach (PlatformChooser chooser in objects) {
            chooser.DoChoose();
        }
    }

    public void SetSetupInStart()
    {
        EnemyController[] objects = GameObject.FindObjectsOfType<EnemyController>();
        foreach (EnemyController enemy in objects) {
            enemy.SetupInStart = true;
        }
    }

    /// <summary>
    /// Builds a level from a text asset in Resources with one tile per character: the column gives
    /// x, and rows counted up from the bottom of the file give y.
    /// </summary>
    private void LoadResourceLevel(string filename)
    {
        Vector2 playerStart = new Vector2(1f, 1f);

        TextAsset asset = (TextAsset)Resources.Load(filename, typeof(TextAsset));

        if (asset == null) {
            Debug.LogError("Level does not exist!");
            Application.Quit();
            return;
        }
        
        // Stripping carriage returns first lets files with either line ending split the same way
        // on newlines.
        string[] lines = asset.text.Replace("\r", "").Split("\n".ToCharArray());

        for (int i = 0; i < lines.Length; i++) {
            // Rows are read from the last text line upward, so the bottom line lands at y 0.
            // Example: with three lines, i 0 reads lines[2] and i 2 reads lines[0]. A trailing
            // newline leaves an empty last element, so the first visible row then sits at y 1.
            int reversed = lines.Length - 1 - i;

            string line = lines[reversed];
            for (int j = 0; j < line.Length; j++) {
                // A character mapped in prefabs takes precedence over the built-in 'f', 'w' and
                // 'p' handling below; characters with neither a mapping nor a case place nothing.
                GameObject prefabToInstantiate = FindPrefab(line[j]);
                if (prefabToInstantiate == null) {
                    switch (line[j]) {
                        case 'f':
                            // A floor tile picks its piece from its horizontal neighbours. A '.'
                            // on the left gives the left end, otherwise a '.' on the right gives
                            // the right end. Example: in ".fff." the first 'f' becomes a left end
                            // and the last a right end.
                            if (j != 0 && line[j - 1] == '.') {
                                prefabToInstantiate = PlatformLeftEnd;
                            }
                            else if (j != line.Length - 1 && line[j + 1] == '.') {
                                prefabToInstantiate = PlatformRightEnd;
                            }
                            else {
                                prefabToInstantiate = Platform;
                            }
                            break;

                        case 'w':
                            // lines[reversed-1] is the text line above this row and
                            // lines[reversed+1] the one below; a neighbouring line too short to
                            // reach j has no floor there.
                            if (reversed != 0 && j < lines[reversed-1].Length && lines[reversed-1][j] == 'f') {
                                prefabToInstantiate = WallBelowFloor;
                            }
                            else if (reversed != lines.Length - 1 && j < lines[reversed+1].Length && lines[reversed+1][j] == 'f') {
                                prefabToInstantiate = WallAboveFloor;
                            }
                            else {
                                prefabToInstantiate = Wall;
                            }
                            break;

                        case 'p':
                            // 'p' only records the start cell and creates no object; the last 'p'
                            // met in reading order wins.
                            playerStart = new Vector2(j, i);
                            break;
                    }   
                }

                if (prefabToInstantiate != null) {
                    // Tiles are parented to the level root and placed by local position, so the
                    // grid follows wherever the root sits.
                    GameObject go = GameObject.Instantiate(prefabToInstantiate, Vector3.zero, Quaternion.identity, levelData.transform);
                    go.transform.localPosition = new Vector3(j, i, 0f);
                    IEnemySetup setup = go.GetComponent<IEnemySetup>();
                    if (setup != null) {
                        // Queued so that Setup runs on the next FadingIn frame rather than now.
                        NeedSetup.Add(setup);
                    }
                }
            }
        }

        player.position = playerStart;
        DoUpdates = false;
        levelState = LevelState.FadingIn;

        LevelInfo info = levelData.GetComponent<LevelInfo>();
        if (info != null) {
            info.PlayerStart = playerStart;
        }
    }

    /// <summary>
    /// Clears everything the previous level left behind, then builds the level. With a non-empty
    /// levelName it loads that resource and skips the music choice; otherwise it loads the entry at
    /// levelNum.
    /// </summary>
    public void LoadLevel(string levelName = "")
    {
        PlayerController playerController = GameObject.FindObjectOfType<PlayerController>();
        // A PlayerController must be in the scene, since FindObjectOfType returns null when there
        // is none.
        playerController.Reset();

        EnemyController[] enemies = GameObject.FindObjectsOfType<EnemyController>();
        foreach (EnemyController enemy in enemies) {
            Destroy(enemy.gameObject);
        }

        Projectile[] projectiles = GameObject.FindObjectsOfType<Projectile>();
        foreach (Projectile projectile in projectiles) {
            Destroy(projectile.gameObject);
        }

        if (levelData != null) {
            if (Application.isPlaying) {
                Destroy(levelData);
            }
            else {
                DestroyImmediate(levelData);
            }
        }

        levelData = Instantiate(holderPrefab, Vector3.zero, Quaternion.identity, this.transform);

        // Cleared after the old level's objects are destroyed, so only setups from the level being
        // built get run.
        NeedSetup.Clear();

        if (levelName != "") {
            LoadResourceLevel(levelName);
            levelData.name = levelName;
            return;
        }

        if (levels[levelNum].Type == Level.LevelType.File) {
            string levelToLoad = levels[levelNum].filename;
            LoadResourceLevel(levelToLoad);
        }
        else {
            LoadPrefabLevel(levels[levelNum].Prefab);
        }

        // An empty musicName lets the SoundManager choose between the two listed songs.
        if (levels[levelNum].musicName != "") {
            SoundManager.Instance.PlayMusic(levels[levelNum].musicName, true, 0.5f);
        }
        else {
            SoundManager.Instance.ChooseSong(new List<string>() { "Boss", "Title" });
        }
    }

    /// <summary>
    /// Linear search over the character mappings: the first entry with a matching character wins,
    /// and null means there is no mapping.
    /// </summary>
    private GameObject FindPrefab(char c)
    {
        foreach (LevelPrefabMap map in prefabs) {
            if (map.Character == c) {
                return map.Prefab;
            }
        }

        return null;
    }
}
