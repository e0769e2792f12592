/*
 * Plays whole games through the menus and checks the rules of play. These cover how a new game and
 * stage select build stages, how a drag sets the bar, how mission bricks score in a run, and
 * levelling up. They also cover replaying a stage, lost balls, game over and the timed effects of
 * caught boxes. Tests start from Play's helpers and then set GameManager state directly, such as
 * life, userScore or lvUp, to reach the case under test quickly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play
{
    [Fact]
    public void NewGameBuildsStageOneAndReadyLaunchesTheBall()
    {
        Start();
        Click("Play");
        Click("New Game");
        // Stage 1 holds 48 bricks, 24 of colour 0 and 24 of colour 2. Mission 0 makes colour 0 the
        // one Bricks(game.mission) picks out.
        Assert.Equal(48, game.brickList.Count);
        Assert.Equal(24, Bricks(0).Count);
        Assert.Equal(24, Bricks(2).Count);
        Assert.Equal(0, game.mission);
        Ready();
        // The boxes carry the score 0, the lives 3 and the stage name, and "a/1" is the texture
        // drawn for stage 1.
        Assert.Equal(new[] { "", "0", "", "3", "Level 1" }, Boxes());
        Assert.Contains(Host.drawn, d => d.kind == "Texture" && d.text == "a/1");
        Assert.Contains("start", Host.sounds);
        Assert.Equal(8f, Ball.vanToc);
        Assert.True(Ball.transform.position.z > -8f);
    }

    [Fact]
    public void DraggingOnTheBoardPlacesTheBar()
    {
        NewGame();
        Commands.Drag(-3f, -10f, 3f, -16f);
        // This drag leaves the bar at z -14.5 with width 3; z -14.5 is also where the bar returns
        // after a lost ball.
        Assert.Equal(-14.5f, game.user.transform.position.z);
        Assert.Equal(3f, game.user.transform.localScale.x);

        // From (-2, -18) to (2, -15), the bar centres on the midpoint (0, -16.5). Its width is the
        // drag's length, sqrt(4² + 3²) = 5, and its yaw is 360 minus atan(3/4), which is 36.87
        // degrees.
        Commands.Drag(-2f, -18f, 2f, -15f);
        Assert.Equal(0f, game.user.transform.position.x, 3);
        Assert.Equal(-16.5f, game.user.transform.position.z, 3);
        Assert.Equal(5f, game.user.transform.localScale.x, 3);
        Assert.Equal(360f - 36.87f, game.user.transform.eulerAngles.y, 1);

        // A drag 7.5 long gives width 6 only, the default limit that BarLimitSurvivesSaveAndLoad
        // also expects after effect 0.
        Commands.Drag(-3f, -16f, 4.5f, -16f);
        Assert.Equal(6f, game.user.transform.localScale.x, 3);
    }

    [Fact]
    public void BallBouncesOffTheBarByItsAngleAndOffAWall()
    {
        NewGame();
        Commands.Drag(-2f, -16f, 2f, -14f);
        Aim(0f, -12f, 0f, -1f);
        Commands.Wait(0.5f);
        // Straight down onto a bar that rises 1 in 2 to the right: mirrored to (-0.8, 0.6).
        Assert.Equal(-0.8f, Ball.direct.normalized.x, 3);
        Assert.Equal(0.6f, Ball.direct.normalized.z, 3);
        Assert.Contains("bar", Host.sounds);

        // Heading +x from x 6, the ball meets the right wall and must come back with a negative x.
        Aim(6f, -5f, 1f, 0f);
        Commands.Wait(0.5f);
        Assert.True(Ball.direct.x < 0f);
        Assert.Contains("wall", Host.sounds);
    }

    [Fact]
    public void MissionBricksInARowScoreMoreUntilAnotherColourBreaksTheRun()
    {
        NewGame();
        int[] scores = new[] { 4f, 5f, -4f, 6f }.Select(x =>
        {
            Aim(x, 1f, 0f, 1f);
            Commands.Wait(0.5f);
            return game.userScore;
        }).ToArray();
        // The bricks hit at x 4, 5, -4 and 6 score 20, then 21 more for the second in a row. The
        // other-colour brick at -4 adds nothing and breaks the run, so the next mission brick adds
        // 20 again. Four bricks break, leaving 44.
        Assert.Equal(new[] { 20, 41, 41, 61 }, scores);
        Assert.Equal(44, game.brickList.Count);
        Assert.Contains("brick", Host.sounds);
    }

    /// <summary>Breaks every brick of that colour but one, and sends the ball at the last.</summary>
    void LeaveOneBrickInTheBallsWay(int colour)
    {
        NewGame();
        // Skip(1) keeps the colour's first brick and xoaGach removes the rest. Single then fails
        // the test unless exactly one is left. The ball is placed 2 below that brick, heading up
        // at it.
        foreach (gach g in Bricks(colour).Skip(1)) game.xoaGach(g);
        gach last = Bricks(colour).Single();
        Aim(last.transform.position.x, last.transform.position.z - 2f, 0f, 1f);
    }

    [Fact]
    public void LastMissionBrickLevelsUp()
    {
        LeaveOneBrickInTheBallsWay(0);
        Commands.Wait(0.5f);
        // The first box is skipped; the rest must be the level-up message and a bonus of 240.
        Assert.Equal(new[] { "Level Up", "<color=#ffffff> Bonus: 240</color>" }, Boxes().Skip(1));
        Commands.Wait(3f);
        // stage is zero-based: 1 is the second stage, shown as Level 2 with texture a/6, and life
        // rises from 3 to 4.
        Assert.Equal(1, game.stage);
        Assert.Equal(4, game.life);
        Ready();
        Assert.Contains("Level 2", Boxes());
        Assert.Contains(Host.drawn, d => d.text == "a/6");

        PauseAndExit();
        Click("Play");
        Click("Stage");
        // Only labels made of digits are stage buttons. After reaching stage 2 by play, the list
        // must still offer only 1.
        Assert.Equal(new[] { "1" }, Buttons().Where(b => b.All(char.IsDigit)));
    }

    [Fact]
    public void LastBrickOfAnotherColourReplaysTheStageOrOnTheLastLifeEndsTheGame()
    {
        LeaveOneBrickInTheBallsWay(2);
        // Clearing the last colour-2 brick replays stage 1. Life drops from 3 to 2, all 48 bricks
        // come back and Ready? is offered. With one life left, the same move ends the game and
        // empties the brick list.
        Commands.Wait(2.5f);
        Assert.Equal(0, game.stage);
        Assert.Equal(2, game.life);
        Assert.Equal(48, game.brickList.Count);
        Assert.Contains("Ready?", Buttons());

        LeaveOneBrickInTheBallsWay(2);
        game.life = 1;
        Commands.Wait(2.5f);
        Assert.Equal(new[] { "GAME OVER", "<color=#ffffff> Score: 0</color>", "<color=#ffffff> High Score: 0</color>" }, Boxes());
        Assert.Empty(game.brickList);
        EscapeToMenu();
    }

    [Fact]
    public void LostBallCostsALifeAndTheLastEndsTheGame()
    {
        NewGame();
        // The bar is dragged into the lower left corner, so a ball coming down at x 7 misses it.
        Commands.Drag(-9f, -19f, -6f, -17f);
        Aim(7f, -10f, 0f, -1f);
        Commands.Wait(4.5f);
        Assert.Equal(2, game.life);
        // After the loss, the bar is reset to no rotation at z -14.5, and the ball is served again
        // at speed 8 heading down.
        Assert.Equal(Quaternion.identity, game.user.transform.rotation);
        Assert.Equal(-14.5f, game.user.transform.position.z);
        Assert.Contains("ball lost", Host.sounds);
        Assert.Equal(8f, Ball.vanToc);
        Assert.True(Ball.direct.z < 0f);

        game.life = 1;
        game.userScore = 150;
        Aim(7f, -10f, 0f, -1f);
        Commands.Wait(2f);
        // The game-over screen still shows a high score of 0. The 150 is stored as highScore[0]
        // only after escaping, while highScore[4] stays 0.
        Assert.Equal(new[] { "GAME OVER", "<color=#ffffff> Score: 150</color>", "<color=#ffffff> High Score: 0</color>" }, Boxes());
        EscapeToMenu();
        Assert.Equal(150, game.highScore[0]);
        Assert.Equal(0, game.highScore[4]);
    }

    [Fact]
    public void CaughtBoxShowsItsNameAndAppliesItsEffectForAWhile()
    {
        NewGame();
        // Seeds 0 to 9999 are searched for the first where four draws of Random.Range(1,
        // Random.Range(5, 7)) give 1, 3, 3 and 5. With exclusive int upper bounds, each inner draw
        // is 5 or 6 and each outer one is 1 to 4 or 1 to 5. This is the order the catches below
        // expect: Expand, Ball Slow Down twice, then +1 Life.
        int seed = Enumerable.Range(0, 10000).First(n =>
        {
            UnityEngine.Random.InitState(n);
            return new[] { 1, 3, 3, 5 }.All(id => UnityEngine.Random.Range(1, UnityEngine.Random.Range(5, 7)) == id);
        });
        UnityEngine.Random.InitState(seed);

        CatchBox();
        Assert.Contains("Expand", Boxes());
        Assert.Contains("box", Host.sounds);
        // Expand raises the bar limit from 6 to 9, and it must be back to 6 after 12.5 seconds.
        Assert.Equal(9, game.user.hanChe);
        Commands.Wait(12.5f);
        Assert.Equal(6, game.user.hanChe);

        CatchBox();
        Assert.Contains("Ball Slow Down", Boxes());
        Assert.Equal(6.5f, Ball.vanToc);
        Commands.Wait(5f);
        // A second catch starts the ten seconds again.
        CatchBox();
        // The slow-down from the first catch would end at 10 seconds, but the second catch at 5
        // seconds restarts it. So at 12 seconds the speed is still 6.5, and at 15.5 it is back to
        // 8.
        Commands.Wait(7f);
        Assert.Equal(6.5f, Ball.vanToc);
        Commands.Wait(3.5f);
        Assert.Equal(8f, Ball.vanToc);

        CatchBox();
        Assert.Contains("+1 Life", Boxes());
        Assert.Equal(4, game.life);
    }

    void CatchBox()
    {
        // Takes an inactive object tagged Box, puts it on the bar and activates it. It then runs
        // 0.1 seconds so the catch is seen.
        GameObject box = Host.Objects.First(o => o.tag == "Box" && !o.activeSelf);
        box.transform.position = game.user.transform.position;
        box.SetActive(true);
        Commands.Wait(0.1f);
    }

    [Fact]
    public void StageSelectOffersUnlockedStagesAndStartsWithTwoLives()
    {
        Start();
        // With 3 here, stage select offers buttons 1 to 3. Pressing 3 sets the zero-based stage 2,
        // which has colour-4 bricks, and the game starts with 2 lives.
        game.highScore[3] = 3;
        Click("Play");
        Click("Stage");
        Assert.Equal(new[] { "1", "2", "3" }, Buttons().Take(3));
        Assert.DoesNotContain("4", Buttons());
        Click("3");
        Assert.Equal(2, game.stage);
        Assert.NotEmpty(Bricks(4));
        Ready();
        Assert.Equal(new[] { "", "0", "", "2", "Level 3" }, Boxes());
    }

    [Fact]
    public void EveryStageBuildsItsMissionBricksAndTheLastLeadsBackToTheFirst()
    {
        NewGame();
        Assert.NotEmpty(Bricks(game.mission));
        for (int stage = 1; stage <= 35; stage++)
        {
            // Setting lvUp forces a level up each round. After the 35th, the stage wraps to 0 (35
            // % 35) and highScore[3] holds 35.
            game.lvUp = true;
            Commands.Wait(2f);
            Assert.Equal(stage % 35, game.stage);
            Assert.NotEmpty(Bricks(game.mission));
        }
        Assert.Equal(35, game.highScore[3]);
    }
}
