/*
 * Checks the flow between menu, levels and quitting through the program's text commands, reading
 * the canvas, level fade and music entries of the status output. The frame counts follow the
 * fade-in, which is half done after 51 frames and complete after about 100.
 */
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void MenuStartsLevelOneReturnsAndExits()
    {
        Assert.Contains("canvas menu", Run("status"));
        Assert.Contains("music Title", Run("status"));

        string status = Run("start", "frames 101");
        Assert.Contains("canvas game", status);
        Assert.Contains("level Level(Clone) fade 1.00 1.00", status);

        Assert.Contains("canvas menu", Run("menu", "frames 1"));
        Assert.Contains("music Title", Run("status"));
        Assert.False(quit);
        Run("exit");
        // exit raises Application.quitting, which the base class records in quit.
        Assert.True(quit);
    }

    [Fact]
    public void LevelOneIsBuiltFromItsMapAndFadesIn()
    {
        string fading = Run("start", "frames 51");
        Assert.Contains("fade 0.50 0.50", fading);
        Assert.Equal(new Vector2(2f, 1f), PlayerPosition);
        // The prefix "Wall(" tells the plain wall apart from WallAboveFloor and WallBelowFloor,
        // since instantiated names carry a suffix that begins with a parenthesis.
        Assert.StartsWith("WallAboveFloor", Tile(15, 1).name);
        Assert.StartsWith("WallBelowFloor", Tile(15, 2).name);
        Assert.StartsWith("Wall(", Tile(0, 5).name);
        Assert.StartsWith("PlatformLeftEnd", Tile(19, 4).name);
        Assert.StartsWith("Platform(", Tile(20, 4).name);
        Assert.StartsWith("PlatformRightEnd", Tile(22, 4).name);
        Assert.StartsWith("GunPickup", Tile(8, 1).name);
        Assert.StartsWith("Portal", Tile(11, 1).name);
        Assert.StartsWith("Exit", Tile(54, 1).name);

        string playing = Run("frames 51");
        Assert.Contains("fade 1.00 1.00", playing);
        Assert.Contains("music Caverns 0.80", playing);
        Assert.True(LevelController.DoUpdates);
    }

    [Fact]
    public void LoadBuildsANamedMapAndAMissingOneQuits()
    {
        StartLevel();
        Run("load Level1", "frames 1");
        // The built map becomes the level controller's first child and is named after the map.
        Assert.Equal("Level1", scene.LevelController.transform.GetChild(0).name);
        // Ledge's walls stand by a shorter line above and the empty line after its last newline.
        Run("load Ledge", "frames 1");
        Assert.StartsWith("WallBelowFloor", Tile(0, 1).name);
        Assert.StartsWith("Wall(", Tile(3, 1).name);
        Assert.StartsWith("Wall(", Tile(5, 1).name);
        Assert.False(quit);

        Run("load NoSuchLevel");
        // A map that cannot be found makes the program quit.
        Assert.True(quit);
    }

    [Fact]
    public void LoadRemovesTheOldEnemiesBeforeTheNextFrame()
    {
        StartLevel();
        // The Floater is moved next to the player's start. The load removes it before the next
        // frame runs, so the player still has 10 hit points after that frame.
        Object.FindObjectOfType<Floater>().transform.position = new Vector3(3f, 1f, 0f);
        Assert.Contains("hp 10", Run("load Level1", "frames 1"));
    }

    [Fact]
    public void ExitDoorLeadsPastTheLastLevelToTheMenu()
    {
        StartLevel();
        Place(53.5f, 1f);
        // Standing on the exit door starts the fade-out within 6 frames, and 200 frames later the
        // boss level is fully shown. Sending next from there returns to the menu.
        Assert.Contains("fade 0.9", Run("frames 6"));
        Assert.Contains("level Boss(Clone) fade 1.00 1.00", Run("frames 200"));
        Assert.Contains("canvas menu", Run("next", "frames 1"));
    }

    [Fact]
    public void DeathResetsTheSameLevelWithFullHealthAndNoOldShots()
    {
        StartLevel();
        Place(8f, 1f);
        // Standing at x 8 picks up the gun, so pressing the fire key leaves one shot in flight.
        Run("mouse 450 250", "press LeftControl", "frames 2", "release LeftControl");
        Assert.Contains("projectiles 1", Run("status"));

        string dying = Run("press Escape", "frames 1", "release Escape");
        Assert.Contains("hp 0", dying);
        Assert.Contains("anim Die", dying);

        // 250 frames cover the death and the reload: the earlier shot is gone, and the player is
        // back at (2, 1) with full health.
        string back = Run("frames 250");
        Assert.Contains("level Level(Clone) fade 1.00 1.00", back);
        Assert.Contains("hp 10", back);
        Assert.Contains("projectiles 0", back);
        Assert.Equal(new Vector2(2f, 1f), PlayerPosition);
    }

    [Fact]
    public void TutorialTextShowsWhileThePlayerStandsInTheZone()
    {
        StartLevel();
        Assert.DoesNotContain("tutorial:", Run("frames 1"));
        Place(5f, 1f);
        // The zone covers x 5 but not x 10, and the text appears or disappears within 2 frames.
        Assert.Contains("tutorial: Move with A and D", Run("frames 2"));
        Place(10f, 1f);
        Assert.DoesNotContain("tutorial:", Run("frames 2"));
    }

    [Fact]
    public void ExitDoorSparksAndIdlesInTurn()
    {
        StartLevel();
        DoorController door = Object.FindObjectOfType<DoorController>();
        Assert.Equal("Idle", Animation(door));
        bool sparked = false;
        // Waits up to 600 frames for a spark; 120 frames later the door is idle again.
        for (int i = 0; i < 600 && !sparked; i++) {
            Run("frames 1");
            sparked = Animation(door) == "Spark";
        }
        Assert.True(sparked);
        Run("frames 120");
        Assert.Equal("Idle", Animation(door));
    }
}
