/*
 * Checks the player's running, jumping, blocked input during fades, gun pickup and firing, and the
 * portal throw. It holds keys and sets the mouse through Run, then reads positions, animations,
 * projectiles and the status text.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    [Fact]
    public void RunsJumpsAndIsStoppedByWalls()
    {
        StartLevel();
        string running = Run("press D", "frames 50");
        Assert.Contains("anim RunRight", running);
        // 50 frames of D carry the player from x 2 to about 4.
        Assert.InRange(PlayerPosition.x, 3.9f, 4.1f);

        string jumping = Run("press Space", "frames 20");
        Assert.Contains("anim JumpRight", jumping);
        Assert.True(PlayerPosition.y > 2f);
        Run("release Space D", "frames 150");
        Assert.Equal(1f, PlayerPosition.y, 2);

        Place(12f, 1f);
        Run("press D", "frames 150");
        // Whether D is held for 60 or 150 frames, the player comes to rest between 13.85 and
        // 13.95.
        Assert.InRange(PlayerPosition.x, 13.85f, 13.95f);
        Run("release D", "press A", "frames 10");
        Assert.Contains("anim RunLeft", Run("frames 1"));
    }

    [Fact]
    public void AWallGoneWithItsLevelNoLongerStopsThePlayer()
    {
        StartLevel();
        Place(12f, 1f);
        Run("press D", "frames 60", "release D");
        Assert.InRange(PlayerPosition.x, 13.85f, 13.95f);
        // After the reload and its 102-frame fade, 20 frames of D must carry the player from x 2
        // past 2.5, so the old level's walls no longer block.
        Run("load Level1", "frames 102", "press D", "frames 20");
        Assert.True(PlayerPosition.x > 2.5f, "x " + PlayerPosition.x);
    }

    [Fact]
    public void ReleasingJumpEarlyGivesAShortHop()
    {
        StartLevel();
        // Holds Space for the given number of frames, then tracks the highest y over the next 120
        // frames.
        float Peak(int heldFrames)
        {
            Run("press Space", "frames " + heldFrames, "release Space");
            float peak = PlayerPosition.y;
            for (int i = 0; i < 120; i++) {
                Run("frames 1");
                peak = System.Math.Max(peak, PlayerPosition.y);
            }
            return peak;
        }
        float full = Peak(60);
        float hop = Peak(5);
        Assert.True(full > 5f, "full " + full);
        Assert.True(hop < full - 1.5f, "hop " + hop + " full " + full);
    }

    [Fact]
    public void NoInputWhileALevelFades()
    {
        // D is held from the start, yet 60 frames into the fade-in the player has not left (2, 1).
        Run("start", "press D", "frames 60");
        Assert.Equal(new Vector2(2f, 1f), PlayerPosition);
    }

    [Fact]
    public void PickupGivesTheGunThatShootsTowardTheMouse()
    {
        StartLevel();
        Assert.Contains("gun no", Run("mouse 250 450", "press LeftControl", "frames 5"));
        Assert.Contains("projectiles 0", Run("status"));

        // The fire key and the mouse position set above are still in effect, so picking up the gun
        // at x 7.5 fires straight up at once.
        Place(7.5f, 1f);
        string shooting = Run("frames 2");
        Assert.Contains("gun yes", shooting);
        Assert.True(Playing("Pew"));
        Projectile shot = Object.FindObjectOfType<Projectile>();
        Assert.Equal(LayerMask.NameToLayer("Left"), shot.gameObject.layer);
        Assert.StartsWith("GreenShot", shot.name);
        Assert.Equal(new Vector2(0f, 1f), shot.Direction);
        // For a turn about z, the quaternion's z is the sine of half the angle. A value of sin 45°
        // therefore means the arm is turned 90 degrees.
        Assert.Equal(Mathf.Sin(45f * Mathf.Deg2Rad), scene.Player.RightArm.transform.localRotation.z, 3);
        Assert.Equal("RightArmWithGun", scene.Player.RightArm.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);

        // With the key still held, the second shot appears between 60 and 70 frames after the
        // first check.
        Assert.Contains("projectiles 1", Run("frames 60"));
        Assert.Contains("projectiles 2", Run("frames 10"));
    }

    [Fact]
    public void PortalOpensAndTheThrownGunComesBackInTheOtherWindow()
    {
        StartLevel();
        Place(7.5f, 1f);
        Run("frames 2");
        Portal portal = Object.FindObjectOfType<Portal>();
        Place(11f, 1f);
        Run("frames 2");
        Assert.Equal("Open", Animation(portal.transform.GetChild(0)));

        string thrown = Run("press LeftAlt", "frames 2", "release LeftAlt");
        Assert.Contains("gun no", thrown);
        Assert.NotNull(Object.FindObjectOfType<Gun>());

        string back = Run("frames 60");
        // 60 frames after the throw the gun is back in the Right window and the thrown Gun object
        // is gone. Shots are now PurpleShot on the Right layer.
        Assert.Contains("gun yes window Right", back);
        Assert.Null(Object.FindObjectOfType<Gun>());

        Run("mouse 450 250", "press LeftControl", "frames 2");
        Projectile shot = Object.FindObjectOfType<Projectile>();
        Assert.StartsWith("PurpleShot", shot.name);
        Assert.Equal(LayerMask.NameToLayer("Right"), shot.gameObject.layer);

        Place(5f, 1f);
        Run("frames 2");
        Assert.Equal("Close", Animation(portal.transform.GetChild(0)));
    }
}
