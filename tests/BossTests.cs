/*
 * Drives the boss level and checks its phases. Most tests reach the boss by starting level 1,
 * sending next and waiting. They then take the CrystalBoss's EnemyController and the animators of
 * its first two children, damage the boss directly and step frames. RunUntil advances one frame at
 * a time until a condition holds, and fails the test if its frame limit runs out first. Summoned
 * counts the live objects tagged Enemy, so summon waves can be watched.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
    private EnemyController boss;
    private SpriteAnimationController green;
    private SpriteAnimationController purple;

    /// <summary>
    /// 103 frames after next is two past the frame in which the boss level first shows in the
    /// status, so its objects exist when they are looked up. The first child is taken as green and
    /// the second as purple.
    /// </summary>
    private void EnterBossLevel()
    {
        StartLevel();
        Run("next", "frames 103");
        boss = Object.FindObjectOfType<CrystalBoss>().GetComponent<EnemyController>();
        green = boss.transform.GetChild(0).GetComponent<SpriteAnimationController>();
        purple = boss.transform.GetChild(1).GetComponent<SpriteAnimationController>();
    }

    /// <summary>
    /// The condition is checked before each frame, so no frame runs when it already holds. With a
    /// cap of 400, at most 400 frames run before the final assert decides.
    /// </summary>
    private void RunUntil(System.Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++) {
            Run("frames 1");
        }
        Assert.True(done());
    }

    private List<EnemyController> Summoned()
    {
        List<EnemyController> found = new List<EnemyController>();
        foreach (EnemyController e in Object.FindObjectsOfType<EnemyController>()) {
            // Dying enemies are left out, so a killed minion stops counting at once, before it is
            // destroyed.
            if (e.tag == "Enemy" && !e.isDying) {
                found.Add(e);
            }
        }
        return found;
    }

    [Fact]
    public void BossLevelComesFromItsPrefabWithThePlayerAtItsStartAndPlatformSpritesChosen()
    {
        StartLevel();
        Run("next", "frames 101");
        Assert.Contains("level Boss(Clone)", Run("frames 1"));
        Assert.Equal(new Vector2(2f, 1f), PlayerPosition);
        PlatformChooser[] platforms = Object.FindObjectsOfType<PlatformChooser>();
        Assert.Equal(30, platforms.Length);
        foreach (PlatformChooser platform in platforms) {
            Assert.False(platform.enabled);
            Assert.NotNull(platform.GetComponent<SpriteRenderer>().sprite);
        }
        Assert.Contains("music Boss", Run("frames 30"));
    }

    [Fact]
    public void PrefabLevelWithoutLevelInfoStartsThePlayerAtOneOne()
    {
        Object.DestroyImmediate(scene.BossLevel.GetComponent<LevelInfo>());
        StartLevel();
        Assert.Contains("level Boss(Clone)", Run("next", "frames 102"));
        Assert.Equal(new Vector2(1f, 1f), PlayerPosition);
    }

    [Fact]
    public void PhaseOneFiresVolleysOfThreeShardsAtThePlayer()
    {
        EnterBossLevel();
        RunUntil(() => Object.FindObjectsOfType<Projectile>().Length == 3, 400);
        Projectile[] shards = Object.FindObjectsOfType<Projectile>();
        Assert.Contains("Shard", shards[0].name);
        Vector2 toPlayer = (PlayerPosition - (Vector2)shards[1].transform.position).normalized;
        Assert.True(Vector2.Distance(toPlayer, shards[1].Direction) < 0.2f);
        Assert.Equal(Projectile.Origin.Enemy, shards[1].origin);
    }

    [Fact]
    public void PhaseTwoSummonsAndTheBossIsHarmedOnlyThroughASlaveOutsideItsSummonCycle()
    {
        EnterBossLevel();
        Run("frames 20");
        // With 20 hit points at the start (15 remain below after these 5), the bar reads 15/20 of
        // 8 segments, shown as 6/8.
        boss.TakeDamage(5, Vector2.zero);
        Assert.Contains("boss bar 6/8", Run("frames 1"));

        RunUntil(() => green.CurrentAnimation() == "Summon" || purple.CurrentAnimation() == "Summon", 100);
        bool greenSummons = green.CurrentAnimation() == "Summon";
        int summoning = (greenSummons ? green : purple).gameObject.layer;
        int idle = (greenSummons ? purple : green).gameObject.layer;
        // Hits carrying the summoning slave's layer, or -1, change nothing; only the idle slave's
        // layer gets through.
        boss.TakeDamage(1, Vector2.zero, summoning);
        boss.TakeDamage(1, Vector2.zero, -1);
        Assert.Equal(15, boss.hitPoints);
        boss.TakeDamage(1, Vector2.zero, idle);
        Assert.Equal(14, boss.hitPoints);

        RunUntil(() => Summoned().Count >= 5, 150);
        Run("frames 1");
        EnemyController minion = Summoned()[0];
        Assert.Equal(summoning, minion.gameObject.layer);
        // Moving a summoned minion, which is on the summoning slave's layer, to this spot beside
        // the boss kills the minion and costs the boss one hit point.
        minion.transform.position = boss.transform.position + new Vector3(-1f, 1f, 0f);
        Run("frames 1");
        Assert.True(minion.isDying);
        Assert.Equal(13, boss.hitPoints);
    }

    [Fact]
    public void PhaseThreeKeepsThreeSummonedAndGoesBackToPhaseTwoAfterFifteenSeconds()
    {
        EnterBossLevel();
        Place(26f, 1f);
        Run("frames 20");
        // 16 damage leaves 4 of 20 hit points, and two frames later both slaves play Transform.
        boss.TakeDamage(16, Vector2.zero);
        Run("frames 2");
        Assert.Equal("Transform", green.CurrentAnimation());
        Assert.Equal("Transform", purple.CurrentAnimation());

        RunUntil(() => Summoned().Count == 6, 200);
        Run("frames 1");
        Summoned()[0].TakeDamage(1, Vector2.zero);
        Assert.Equal(5, Summoned().Count);
        RunUntil(() => Summoned().Count == 6, 200);

        RunUntil(() => green.CurrentAnimation() == "TransformBack", 800);
        Assert.Equal("TransformBack", purple.CurrentAnimation());
        Run("frames 100");
        Assert.NotEqual("Transform", green.CurrentAnimation());
        Assert.NotEqual("Transform", purple.CurrentAnimation());
    }

    [Fact]
    public void DeathTakesTheSlavesAndSummonsAndMovesOnToTheMenu()
    {
        EnterBossLevel();
        Run("frames 20");
        boss.TakeDamage(5, Vector2.zero);
        RunUntil(() => Summoned().Count >= 5, 250);
        Run("frames 1");
        // 20 forced damage is more than the 15 hit points left, so the boss dies on the next frame
        // and takes its slaves and summons with it.
        boss.ForceBossDamage(20);
        Run("frames 1");
        Assert.Equal("Die", Animation(boss));
        Assert.Empty(Object.FindObjectsOfType<CrystalBossSlave>());
        Assert.Empty(Summoned());
        Assert.Contains("canvas game", Run("frames 150"));
        Assert.Contains("canvas menu", Run("frames 60"));
        string after = Run("frames 150");
        Assert.Contains("level Boss(Clone) fade 1.00 1.00", after);
        Assert.Contains("music Title 1.00", after);
    }
}
