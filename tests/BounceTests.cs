/*
 * Drives the ball into bricks, the bar, walls and tagged objects, then checks how it rebounds by
 * its normalized heading, which bricks break, which sounds play and when it is served again. Each
 * test first starts a game, either stage 1 through NewGame or a chosen stage through PlayStage. It
 * then moves the ball and sets its heading with Aim, and lets the scene run with Commands.Wait.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BounceTests : Play
{
    void PlayStage(int button)
    {
        Start();
        // A value of 3 here makes the stage list offer buttons 1 to 3 (see StageSelect in
        // GameTests), so 35 lets any stage below be pressed.
        game.highScore[3] = 35;
        Click("Play");
        Click("Stage");
        Click(button.ToString());
        Ready();
    }

    static void AssertHeading(float x, float z, Vector3 direct)
    {
        // Headings are compared after normalizing and to two decimals, so the ball's speed plays
        // no part.
        Assert.Equal(x, direct.normalized.x, 2);
        Assert.Equal(z, direct.normalized.z, 2);
    }

    [Fact]
    public void TwoContactsInARowOrAColumnActAsOneFaceAndACornerTurnsBothWays()
    {
        NewGame();
        // Going up at x 3.5, the ball meets two bricks in a row at once. A single reversal to (0,
        // -1) with only one brick fewer (48 to 47) shows the pair acts as one face.
        Aim(3.5f, 1f, 0f, 1f);
        Commands.Wait(0.3f);
        AssertHeading(0f, -1f, Ball.direct);
        Assert.Equal(47, game.brickList.Count);

        Aim(1f, 3.5f, 1f, 0f);
        Commands.Wait(0.3f);
        AssertHeading(-1f, 0f, Ball.direct);
        Assert.Equal(46, game.brickList.Count);

        // Heading diagonally into a corner at (6.5, 9.5), both components must flip, from (0.71,
        // 0.71) to (-0.71, -0.71). The count staying at 46 shows nothing breaks there.
        Aim(6.5f, 9.5f, 1f, 1f);
        Commands.Wait(0.3f);
        AssertHeading(-0.71f, -0.71f, Ball.direct);
        Assert.Equal(46, game.brickList.Count);
    }

    [Fact]
    public void AngledBrickSendsTheBallBackFromEachOfItsFourFaces()
    {
        PlayStage(32);
        // Stage 32's top row: angled bricks at yaw 50, whose faces look 40, -50, 220 and 130 degrees.
        float[] faces = { 40f, -50f, 220f, 130f };
        for (int i = 0; i < 4; i++)
        {
            gach brick = BrickAt(-6f + 2f * i, 8f);
            Assert.Equal(50f, brick.transform.eulerAngles.y, 2);
            // Each face's outward normal is (cos, sin) of its angle in x and z, about (0.77, 0.64)
            // for 40 degrees. The ball starts 1.1 out along it and heads straight in, so a right
            // bounce sends it back along the same normal.
            float rad = faces[i] * Mathf.PI / 180f;
            Vector3 normal = new Vector3(Mathf.Cos(rad), 0f, Mathf.Sin(rad));
            Vector3 start = brick.transform.position + normal * 1.1f;
            Aim(start.x, start.z, -normal.x, -normal.z);
            Commands.Wait(0.2f);
            AssertHeading(normal.x, normal.z, Ball.direct);
            Assert.DoesNotContain(brick, game.brickList);
        }
    }

    /// <summary>A box-shaped object with that tag, on the field at (x, -5).</summary>
    static GameObject Place(string tag, float x)
    {
        GameObject placed = new GameObject(tag);
        placed.tag = tag;
        placed.transform.position = new Vector3(x, 0.5f, -5f);
        placed.AddComponent<BoxCollider>();
        return placed;
    }

    [Fact]
    public void BarUndersideMirrorsTheBallBackDown()
    {
        NewGame();
        GameObject under = Place("N", 0f);
        // A yaw of -26.565 degrees turns the box's x axis to about (0.894, 0, 0.447), a line
        // rising 1 in 2. Mirroring the upward heading (0, 1) in that line gives (0.8, -0.6).
        under.transform.rotation = Quaternion.Euler(new Vector3(0f, -26.565f, 0f));
        under.transform.localScale = new Vector3(4f, 0.5f, 0.5f);
        Aim(0f, -7f, 0f, 1f);
        Commands.Wait(0.3f);
        AssertHeading(0.8f, -0.6f, Ball.direct);
        Assert.Contains("bar", Host.sounds);
    }

    [Fact]
    public void BallThatMeetsTheBarAndASideWallInOneFrameStaysInTheFieldAndForgetsTheWall()
    {
        NewGame();
        Commands.Drag(-8f, -19.24f, -4f, -19.24f);
        // The next step takes the ball into both the bar's top face and the left wall's inner face.
        Aim(-7.5f, -18.55f, -0.87f, -0.5f);
        Commands.Wait(3f);
        // After three seconds the ball must lie within x -8 to 8 and z -15 to 11.
        Assert.InRange(Ball.transform.position.x, -8f, 8f);
        Assert.InRange(Ball.transform.position.z, -15f, 11f);

        // The wall met in the bar's frame is dropped, so the next brick alone is hit and broken.
        Aim(-7.5f, -18.55f, -0.87f, -0.5f);
        Commands.Wait(0.1f);
        gach brick = BrickAt(-3f, 3f);
        Aim(-3f, 1f, 0f, 1f);
        Commands.Wait(0.5f);
        Assert.DoesNotContain(brick, game.brickList);
    }

    [Fact]
    public void DaTriggerServesTheBallAgainWithoutCostingALife()
    {
        NewGame();
        Place("DA", 6f).GetComponent<BoxCollider>().isTrigger = true;
        // The ball starts at (6, -3) heading down, into the DA trigger placed at (6, -5).
        Aim(6f, -3f, 0f, -1f);
        Commands.Wait(0.5f);
        // The test expects life to be 4 and the ball hidden at once. Three seconds later it must
        // be back at speed 8, with no ball-lost sound played.
        Assert.Equal(4, game.life);
        Assert.False(Ball.gameObject.activeSelf);
        Commands.Wait(3f);
        Assert.Equal(8f, Ball.vanToc);
        Assert.DoesNotContain("ball lost", Host.sounds);
    }

    [Fact]
    public void BallStuckAmongObstaclesIsServedAgainAfter120Hits()
    {
        PlayStage(18);
        for (int hit = 1; hit <= 121; hit++)
        {
            // The check runs before each of the 121 aims, so the ball must stay in play through
            // 120 hits and be taken out only by the 121st. Stage select starts with two lives, so
            // life still at 2 shows the new serve costs none.
            Assert.True(Ball.gameObject.activeSelf, "served again after " + hit + " hits");
            Aim(5f, -3.5f, 0f, 1f);
            Commands.Wait(0.2f);
        }
        Assert.False(Ball.gameObject.activeSelf);
        Assert.Equal(2, game.life);
        Commands.Wait(3f);
        Assert.True(Ball.gameObject.activeSelf);
        Assert.Equal(8f, Ball.vanToc);
    }
}
