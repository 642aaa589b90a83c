/*
 * Drives the game's scripts through the example's loader on small inline maps and checks walking,
 * jumping, respawning, coins, enemy patrol and chase, the sword, doors and the camera through
 * positions, animator flags, coin text and the scene index. The engine's scene, time and keys are
 * static and shared, so each Open destroys what an earlier level left once the new one is built,
 * and time carries on from test to test.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Each test builds its levels with the example's loader, holds keys and runs the frames.
public class GameTests
{
    static GameObject Open(params string[] maps)
    {
        Program.Open(maps);
        // The level is only built at the end of Program.Open's frame, so one more frame runs to
        // give its scripts their Start.
        Program.Step("1");
        return GameObject.Find("Player");
    }

    static Vector3 At(string name) => GameObject.Find(name).transform.position;

    static string Coins() => GameObject.Find("Coins").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void WalkMovesAndTurnsThePlayer()
    {
        var player = Open("  P\n#####");
        Program.Step("10 right");
        Assert.True(At("Player").x > 2.5f && player.GetComponent<Animator>().GetBool("isWalking"));
        Program.Step("15 left");
        Assert.True(At("Player").x < 2 && player.transform.localScale.x == -1);
        Program.Step("2 right");
        Assert.Equal(1, player.transform.localScale.x);
        Program.Step("2");
        Assert.False(player.GetComponent<Animator>().GetBool("isWalking"));
    }

    [Fact]
    public void JumpRisesHigherHeldAndOnlyFromTheGround()
    {
        // The ground cell spans y -0.5 to 0.5, and the player's unit circle sits on it at y=1, the
        // height that a landing returns to.
        Open("P\n#");
        Program.Step("16 space");
        Assert.True(At("Player").y > 2.6f);
        Program.Step("50");
        Assert.Equal(1, At("Player").y, 2);
        Program.Step("3 space");
        Assert.InRange(At("Player").y, 1.1f, 1.5f);
        Program.Step("50");
        // Space is released for two frames, so the next space is a fresh press, made in mid-air,
        // that must not lift the player.
        Program.Step("5 space");
        Program.Step("2");
        float y = At("Player").y;
        Program.Step("3 space");
        Assert.True(At("Player").y < y);
    }

    [Fact]
    public void FallingOutReturnsToTheStartStandingStill()
    {
        var player = Open("P\n#");
        Program.Step("15 right");
        Program.Step("80");
        Assert.Equal(0, At("Player").x, 3);
        Assert.Equal(1, At("Player").y, 2);
        Assert.Equal(0, player.GetComponent<Rigidbody2D>().velocity.y);
    }

    [Fact]
    public void CoinsCountOnceEachForThePlayerOnly()
    {
        Open("PC C\n####");
        var coin = GameObject.Find("Coin");
        Program.Step("5 right");
        Program.Step("5 left");
        Program.Step("5 right");
        Assert.Equal("- 1", Coins());
        Program.Step("30");
        // Thirty frames pass the half second PickupClip waits, so Find no longer returns the first
        // coin.
        Assert.NotSame(coin, GameObject.Find("Coin"));
        Program.Step("30 right");
        Assert.Equal("- 2", Coins());

        // The enemy patrols from x 4 to 10 across the coin at 5, yet the new level's counter stays
        // at zero.
        Open("P    C E\n########");
        Program.Step("100");
        Assert.Equal("- 0", Coins());
    }

    [Fact]
    public void EnemyPatrolsBetweenItsPointsTurningAtEach()
    {
        // An E at column 7 patrols between 4 and 10; the 700 frames are 14 seconds.
        Open("P      E\n###########");
        var enemy = GameObject.Find("Enemy").transform;
        float least = 99, most = 0;
        var scales = new HashSet<float>();
        for (int i = 0; i < 700; i++)
        {
            Program.Step("1");
            (least, most) = (Math.Min(least, enemy.position.x), Math.Max(most, enemy.position.x));
            scales.Add(enemy.localScale.x);
        }
        Assert.InRange(least, 3.95f, 4.05f);
        Assert.InRange(most, 9.95f, 10.05f);
        Assert.Equal(new HashSet<float> { 0.8f, -0.8f }, scales);
    }

    [Fact]
    public void EnemyChasesAPlayerItSeesInRangeAndSaysEgad()
    {
        Open("    E P\n#######");
        var enemy = GameObject.Find("Enemy").transform;
        Program.Step("15");
        Assert.True(enemy.position.x > 4.1f && enemy.GetChild(0).gameObject.activeSelf);
        Program.Step("15");
        Assert.False(enemy.GetChild(0).gameObject.activeSelf);

        // Out of its range, or behind a wall, the player is not chased.
        foreach (var map in new[] { "   E    P\n#########", "    #\n   E#P\n######" })
        {
            // In the first map the player stands five cells off; in the second, a two-high wall at
            // column 4 stands between the enemy at 3 and the player at 5.
            Open(map);
            Program.Step("25");
            Assert.True(At("Enemy").x < 3);
        }
    }

    [Fact]
    public void EnemyTouchSendsThePlayerBackToTheStart()
    {
        Open("P E\n###");
        Program.Step("5 right");
        Program.Step("60");
        Assert.Equal(0, At("Player").x, 3);
    }

    [Fact]
    public void SwordKillsAnEnemyOncePerFireRate()
    {
        var player = Open("P E\n###");
        Program.Step("1 Fire1");
        Program.Step("20");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Program.Step("1 Fire1");
        Program.Step("8");
        Assert.False(player.GetComponent<CapsuleCollider2D>().enabled);
    }

    [Fact]
    public void DoorLoadsTheNextLevelWhileThereIsOne()
    {
        Open("P D\n###", "P D\n###");
        Program.Step("20 right");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // The second door has no level after it, so Load refuses index 2 and the scene, with its
        // player, stays.
        Program.Step("20 right");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.Find("Player"));
    }

    [Fact]
    public void CameraFollowsWithinItsBoxAndPlaysMusic()
    {
        Open("\n\n\nP\n##############");
        var camera = GameObject.Find("Main Camera").GetComponent<CameraBehaviour>();
        // The 14-wide, 5-row map gives the camera box x 4 to 9, and the player starting at x=0
        // puts the camera on its lower bound.
        Assert.Equal(camera.min.x, At("Main Camera").x);
        Program.Step("50 right");
        Program.Step("10 right space");
        Assert.Equal(At("Player").x + camera.offset.x, At("Main Camera").x, 3);
        Assert.Equal(At("Player").y + camera.offset.y, At("Main Camera").y, 3);
        Program.Step("60 right");
        Assert.Equal(camera.max.x, At("Main Camera").x);
        Assert.True(camera.GetComponent<AudioSource>().isPlaying);
    }
}
