/*
 * Checks each enemy kind in level 1 by moving the player to fixed map coordinates with Place,
 * stepping frames with Run and asserting on the status text or on the enemies themselves. Enemies
 * are found by name prefix, and the expected positions are level 1 map coordinates compared in two
 * dimensions.
 */
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>
    /// Returns the first enemy whose name starts with the given text, in the order
    /// FindObjectsOfType gives, or null when there is none. A prefix such as Bloater would match
    /// either bloater.
    /// </summary>
    private EnemyController Enemy(string name)
    {
        foreach (EnemyController e in Object.FindObjectsOfType<EnemyController>()) {
            if (e.name.StartsWith(name)) {
                return e;
            }
        }
        return null;
    }

    private Vector2 Position(Component c)
    {
        return c.transform.position;
    }

    [Fact]
    public void EnemyContactCostsAHitPointWithASidewaysKnockback()
    {
        StartLevel();
        // Standing at x 35 touches an enemy on the first frame, so 10 hit points drop to 9. Thirty
        // frames later the knockback has carried the player half a unit left, to 34.5, still on
        // the floor.
        Place(35f, 1f);
        string hit = Run("frames 1");
        Assert.Contains("hp 9", hit);
        Assert.Contains("hit bar 9/10", hit);
        Run("frames 30");
        Assert.Equal(34.5f, PlayerPosition.x, 2);
        Assert.Equal(1f, PlayerPosition.y, 2);

        // A player that dies while running stays where it fell and does not jump.
        Run("press A Escape", "frames 1", "release Escape");
        Vector2 fallen = PlayerPosition;
        Run("press Space", "frames 20");
        Assert.Equal(fallen, PlayerPosition);
    }

    [Fact]
    public void EnemyShotsCostHitPointsAndZeroEndsInTheLevelsReset()
    {
        StartLevel();
        // With two hit points the second Spiker shot is fatal: one lands within the first 30
        // frames and the next within 120 more. 250 frames after that the level has reset, with the
        // Spiker back at x 44.
        scene.Player.hitPoints = 2;
        Place(41f, 1f);
        Run("frames 10");
        Assert.Contains("SpikerPurpleShot", Run("status"));
        Assert.Contains("hp 1", Run("frames 20"));

        string dead = Run("frames 120");
        Assert.Contains("hp 0", dead);
        Assert.Contains("anim N/A", dead);
        string reset = Run("frames 250");
        Assert.Contains("hp 10", reset);
        Assert.Equal(new Vector2(2f, 1f), PlayerPosition);
        Assert.Equal(44f, Position(Enemy("Spiker")).x);
    }

    [Fact]
    public void ShotsHurtInTheirWindowStunAndKillAndDeathRemovesTheEnemy()
    {
        StartLevel();
        Place(7.5f, 1f);
        Run("frames 2");
        Place(40f, 1f);
        EnemyController spiker = Enemy("Spiker");
        // The first shot goes out in the gun's starting window. The gun is then thrown through the
        // portal at x 11 and comes back in the other window after 60 frames.
        Run("mouse 450 200", "frames 1", "press LeftControl", "frames 2", "release LeftControl");
        Place(11f, 1f);
        Run("frames 40", "press LeftAlt", "frames 2", "release LeftAlt", "frames 60");
        Assert.Equal(2, spiker.hitPoints);
        Place(40f, 1f);
        // A volley from the new window costs one hit point and stuns the Spiker: it still does not
        // update after the 30 held frames, and it updates again 80 frames later.
        Run("press LeftControl", "frames 30", "release LeftControl");
        Assert.Equal(1, spiker.hitPoints);
        Assert.False(spiker.ShouldUpdate);
        Run("frames 80");
        Assert.True(spiker.ShouldUpdate);

        spiker.TakeDamage(1, Vector2.right);
        Assert.True(spiker.isDying);
        Assert.Equal("Die", Animation(spiker));
        Run("frames 15");
        // This uses == rather than Assert.Null, because UnityEngine.Object's equality operator
        // reports a destroyed object as null.
        Assert.True(spiker == null);
        Assert.DoesNotContain("Spiker", Run("status"));
    }

    [Fact]
    public void KnockbackMovesTheEnemyAndImmuneIgnoresTheHit()
    {
        StartLevel();
        EnemyController stalker = Enemy("Stalker");
        Vector2 before = Position(stalker);
        stalker.TakeDamage(1, Vector2.right);
        Assert.Equal(2, stalker.hitPoints);
        Run("frames 30");
        // Knocked back to the right, the Stalker ends 0.75 units further right after 30 frames.
        Assert.Equal(before.x + 0.75f, Position(stalker).x, 2);

        EnemyController bloater = Enemy("BloaterHorizontal");
        before = Position(bloater);
        bloater.TakeDamage(1, Vector2.right);
        // The bloater loses a hit point but keeps updating and moving, unlike the stunned Spiker.
        Assert.Equal(1, bloater.hitPoints);
        Assert.True(bloater.ShouldUpdate);
        Run("frames 5");
        Assert.NotEqual(before, Position(bloater));
    }

    [Fact]
    public void CrawlerGoesRoundItsBlock()
    {
        StartLevel();
        EnemyController crawler = Enemy("Crawler");
        float minX = 99f, maxX = -99f, minY = 99f, maxY = -99f;
        // 420 frames give the crawler time to reach every side of its block. The bounding box it
        // traces is checked to one decimal place.
        for (int i = 0; i < 420; i++) {
            Run("frames 1");
            Vector2 p = Position(crawler);
            minX = System.Math.Min(minX, p.x);
            maxX = System.Math.Max(maxX, p.x);
            minY = System.Math.Min(minY, p.y);
            maxY = System.Math.Max(maxY, p.y);
        }
        Assert.Equal(18f, minX, 1);
        Assert.Equal(23f, maxX, 1);
        Assert.Equal(3f, minY, 1);
        Assert.Equal(6f, maxY, 1);
    }

    [Fact]
    public void BloatersFloatBetweenTheNearestGroundEitherWay()
    {
        StartLevel();
        EnemyController across = Enemy("BloaterHorizontal");
        EnemyController upDown = Enemy("BloaterVertical");
        float maxX = 0f, minY = 99f;
        // Each pass keeps the speed of the default 10 units in 3 s, so 1.2 s covers a pass either way.
        for (int i = 0; i < 60; i++) {
            Run("frames 1");
            maxX = System.Math.Max(maxX, Position(across).x);
            minY = System.Math.Min(minY, Position(upDown).y);
            Assert.Equal(2f, Position(across).y);
            Assert.Equal(36f, Position(upDown).x);
        }
        // Within 60 frames each bloater reaches ground on one side (x 31, y 1) and has already
        // turned back, while its other coordinate never changes.
        Assert.Equal(31f, maxX, 1);
        Assert.Equal(1f, minY, 1);
        Assert.True(Position(across).x < 30.5f);
        Assert.True(Position(upDown).y > 1.5f);
    }

    [Fact]
    public void FloaterChasesInSightAndIsKnockedBackByThePlayer()
    {
        StartLevel();
        EnemyController floater = Enemy("Floater");
        Run("frames 20");
        Assert.Equal(new Vector2(48f, 5f), Position(floater));

        Place(49f, 1f);
        float distance = Vector2.Distance(Position(floater), PlayerPosition);
        Run("frames 10");
        Assert.True(Vector2.Distance(Position(floater), PlayerPosition) < distance);
        // Steps until contact knocks the floater back and it stops updating, with a cap of 100
        // frames.
        for (int i = 0; i < 100 && floater.ShouldUpdate; i++) {
            Run("frames 1");
        }
        Assert.False(floater.ShouldUpdate);
        Assert.True(scene.Player.hitPoints < 10);
    }

    [Fact]
    public void SpikerShootsOnlyAtAPlayerInSightAndRange()
    {
        StartLevel();
        Place(38.5f, 1f);
        Assert.Contains("projectiles 0", Run("frames 20"));
        // A ledge behind the player, within range, does not block the sight.
        Object.Instantiate(Tile(20, 4), new Vector3(40f, 2f, 0f), Quaternion.identity);
        Place(41f, 1f);
        Run("frames 2");
        Projectile shot = Object.FindObjectOfType<Projectile>();
        Assert.StartsWith("SpikerPurpleShot", shot.name);
        Assert.Equal(Projectile.Origin.Enemy, shot.origin);
        // The Spiker at x 44 is right of the player at 41, so the shot travels left.
        Assert.True(shot.Direction.x < 0f);
    }

    [Fact]
    public void StalkerFreezesWhileTheGunIsInItsWindow()
    {
        StartLevel();
        Place(7.5f, 1f);
        Run("frames 2");
        Place(11f, 1f);
        Run("frames 2", "press LeftAlt", "frames 2", "release LeftAlt", "frames 60");
        Assert.Equal(PlayerController.GunWindow.Right, scene.Player.gunWindow);

        EnemyController stalker = Enemy("Stalker");
        // While the gun is in the Right window, the Stalker idles at its start (51, 3). After
        // ReturnGun it stalks and moves right toward the player at 52.5.
        Place(52.5f, 1f);
        Run("frames 20");
        Assert.Equal("Idle", Animation(stalker));
        Assert.Equal(new Vector2(51f, 3f), Position(stalker));

        scene.Player.ReturnGun();
        Run("frames 20");
        Assert.Equal("Stalk", Animation(stalker));
        Assert.True(Position(stalker).x > 51f);
    }
}
