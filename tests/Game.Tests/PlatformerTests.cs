/*
 * Builds small physics scenes out of box colliders, with a player made of platformer components
 * driven by named input actions. The tests hold inputs for a number of frames and then check
 * positions and the numbers passed by the jump event.
 */
using System.Collections.Generic;
using TorvaLix;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityStandIn;
using Xunit;

public class PlatformerTests
{
    /// <summary>
    /// The collider has no offset, so the box is centred on (x, y). The ground at y = -10 with
    /// height 20 therefore spans from -20 to 0.
    /// </summary>
    private static GameObject Box(string name, float x, float y, float width, float height)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector2(x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    /// <summary>Ground whose top is y = 0, and a 12x16 player as the example scene builds it.</summary>
    private static (GameObject player, List<int> jumps) Scene(float playerX, float playerY)
    {
        Host.Reset();
        Box("Ground", 0, -10, 1000, 20);
        var player = Box("Player", playerX, playerY, 12, 16);
        // A mask of -1 collides with every layer.
        Host.Add<PlatformerPhysics>(player, new { CollisionMask = (LayerMask)(-1) });
        Host.Add<PlatformerVelocity>(player);
        Host.Add<PlatformerJumpGravity>(player, new { _jumpAction = new InputAction("jump") });
        var jump = Host.Add<PlatformerJump>(player, new { _jumpAction = new InputAction("jump"), JumpCount = 2 });
        Host.Add<PlatformerHorizontalMovement>(player, new { _leftAction = new InputAction("left"), _rightAction = new InputAction("right") });
        var jumps = new List<int>();
        jump.JumpEvent.AddListener(jumps.Add);
        return (player, jumps);
    }

    /// <summary>
    /// Releases the action and steps one more frame, so the release is seen before the next Hold
    /// presses again.
    /// </summary>
    private static void Hold(string action, int frames)
    {
        Host.SetInput(action, 1);
        Host.Run(frames);
        Host.SetInput(action, 0);
        Host.Step();
    }

    [Fact]
    public void PlayerLandsWalksAndJumpsUpToJumpCount()
    {
        var (player, jumps) = Scene(0, 40);
        Host.Run(60);
        // A player 16 high resting on a top of 0 has its centre at y = 8.
        Assert.Equal(8f, player.transform.position.y, 3);

        Hold("right", 30);
        // 30 frames of walking cover about 25 units, roughly 50 per second. The 60 frames left
        // then carry the player about 50 units, past the start to around -25.
        Assert.InRange(player.transform.position.x, 24f, 27f);
        Hold("left", 60);
        Assert.InRange(player.transform.position.x, -27f, -24f);

        // The third press is in the air after both jumps are used, so it fires no event. The event
        // passes the jump's number, 1 and then 2.
        Hold("jump", 5);
        Hold("jump", 5);
        Hold("jump", 5);
        Assert.Equal(new[] { 1, 2 }, jumps);
        Assert.True(player.transform.position.y > 8f);
        Host.Run(120);
        Assert.Equal(8f, player.transform.position.y, 3);
        // Landing resets the count, so the next jump is number 1 again.
        Hold("jump", 5);
        Assert.Equal(new[] { 1, 2, 1 }, jumps);
    }

    [Fact]
    public void OneWayPlatformIsPassedFromBelowAndLandedOnFromAbove()
    {
        var (player, _) = Scene(0, 8);
        // The platform spans y 10 to 14. A player standing on it has its centre at 14 + 8 = 22,
        // and one starting at 8 reaches up to 16, already overlapping the platform from below.
        var platform = Box("Platform", 0, 12, 40, 4);
        Host.Add<OneWayPlatformCollidable>(platform);
        Host.Run(5);
        Hold("jump", 60);
        Host.Run(60);
        Assert.Equal(22f, player.transform.position.y, 3);

        var (fromAbove, _) = Scene(0, 60);
        Host.Add<OneWayPlatformCollidable>(Box("Platform", 0, 12, 40, 4));
        Host.Run(90);
        Assert.Equal(22f, fromAbove.transform.position.y, 3);
    }

    [Fact]
    public void PlayerPushesTheBoxAndStepsUpASlope()
    {
        var (player, _) = Scene(0, 8);
        var box = Box("Box", 20, 8, 16, 16);
        Host.Add<PlatformerPhysics>(box, new { CollisionMask = (LayerMask)(-1) });
        Host.Add<MovementTransferCollidable>(box);
        Host.Run(5);
        Hold("right", 30);
        Assert.True(box.transform.position.x > 30f);
        // The half widths 6 + 8 = 14 put the player flush against the left side of the box it
        // pushes.
        Assert.Equal(box.transform.position.x - 14f, player.transform.position.x, 2);

        (player, _) = Scene(0, 8);
        for (int i = 0; i < 10; i++)
        {
            // Step i is 1 wide, has its bottom at 0 and its top at 0.5 + 0.5i. The tenth step's
            // top is 5, so the player ends at 5 + 8 = 13.
            Box("Step", 10.5f + i, 0.25f + 0.25f * i, 1, 0.5f + 0.5f * i);
        }
        Host.Run(5);
        Hold("right", 25);
        Assert.Equal(13f, player.transform.position.y, 2);
    }
}
