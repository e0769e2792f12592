/*
 * Checks what pausing writes to the save folder, and what Load, New Game, game over and high
 * scores do with it. Escape during play pauses and saves, Exit from the pause returns to the menu,
 * and Play then offers Load while a save stands. It also loads game state from a file under
 * Resources and checks the sprites the bar takes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : Play
{
    [Fact]
    public void PauseSavesTheGameAndContinueResumes()
    {
        NewGame();
        Commands.Key(KeyCode.Escape);
        Assert.Equal(new[] { "Continue", "Sound: ON", "Board: ON", "Exit" }, Buttons().Take(4));
        // Pausing must write all five files, a1 to a4 and hs, into the test's save folder.
        Assert.All(new[] { "a1", "a2", "a3", "a4", "hs" }, f => Assert.True(File.Exists(Path.Combine(save, f + ".Xml"))));
        Vector3 held = Ball.transform.position;
        Commands.Wait(0.5f);
        // Comparing as text, the ball must not move at the printed precision while paused, and
        // must move once play continues.
        Assert.Equal(held.ToString(), Ball.transform.position.ToString());
        Click("Continue");
        Commands.Wait(0.5f);
        Assert.NotEqual(held.ToString(), Ball.transform.position.ToString());
    }

    [Fact]
    public void LoadBringsBackThePausedGame()
    {
        NewGame();
        // Removing one colour-0 brick leaves 47 in all and 23 of colour 0, which Load must restore
        // along with the ball's place, its speed and the bar.
        game.xoaGach(BrickAt(3f, 3f));
        game.life = 2;
        Commands.Drag(-2f, -18f, 2f, -15f);
        Vector3 ball = Ball.transform.position;
        PauseAndExit();
        Assert.Empty(game.brickList);
        Click("Play");
        Click("Load");
        Assert.Equal(47, game.brickList.Count);
        Assert.Equal(23, Bricks(0).Count);
        Assert.Equal(ball.x, Ball.transform.position.x, 3);
        Assert.Equal(ball.z, Ball.transform.position.z, 3);
        Assert.Equal(8f, Ball.vanToc);
        Assert.Equal(320f, game.user.transform.eulerAngles.y, 2);
        Assert.Equal(0f, game.user.transform.position.x);
        Commands.Wait(2.5f);
        // After the Ready delay the boxes must show a score of 20 and 2 lives.
        Assert.Equal(new[] { "", "20", "", "2", "Level 1" }, Boxes());
    }

    [Fact]
    public void NewGameOverASaveAsksToConfirm()
    {
        NewGame();
        PauseAndExit();
        Click("Play");
        Click("New Game");
        Assert.Equal(new[] { "Confirm?", "Back" }, Buttons().Take(2));
        Click("Back");
        Assert.Equal(new[] { "Load", "New Game", "Stage", "Back" }, Buttons().Take(4));
        Click("New Game");
        Click("Confirm?");
        Assert.Equal(48, game.brickList.Count);
    }

    [Fact]
    public void GameOverWithoutAHighScoreStopsOfferingLoadAfterARestart()
    {
        NewGame();
        Commands.Key(KeyCode.Escape);
        // The first Escape pauses and saves, and the second resumes. With one life left, the lost
        // ball ends the game with score 0, and after a restart Load must no longer be offered.
        Commands.Key(KeyCode.Escape);
        game.life = 1;
        Aim(7f, -10f, 0f, -1f);
        Commands.Wait(3f);
        EscapeToMenu();
        Start();
        Click("Play");
        Assert.Equal(new[] { "New Game", "Stage", "Back" }, Buttons().Take(3));
    }

    [Theory]
    [InlineData(0, 6)]
    [InlineData(1, 9)]
    [InlineData(2, 3)]
    public void BarLimitSurvivesSaveAndLoad(int effect, int limit)
    {
        NewGame();
        game.receiveEffect(game.user, effect);
        PauseAndExit();
        Click("Play");
        Click("Load");
        Commands.Wait(2.5f);
        Assert.Equal(limit, game.user.hanChe);
        Commands.Drag(-3f, -16f, 7f, -16f);
        Assert.Equal(limit, game.user.transform.localScale.x, 3);
    }

    [Fact]
    public void HighScoresKeepTheThreeBestInOrder()
    {
        Start();
        foreach (int score in new[] { 100, 300, 200, 150, 150, 50 })
        {
            Click("Play");
            Click("New Game");
            // From the second game on, the earlier Exit has left a save, so New Game asks to
            // confirm.
            if (Buttons().Contains("Confirm?")) Click("Confirm?");
            Ready();
            game.userScore = score;
            PauseAndExit();
        }
        // From 100, 300, 200, 150, 150 and 50, the best three kept are 300, 200 and 150. The
        // second 150 and the 50 do not enter.
        Assert.Equal(new[] { 300, 200, 150 }, game.highScore.Take(3));
        hsXml saved = SaveLoad.loadHS(Path.Combine(save, "hs.Xml"));
        Assert.Equal(new[] { 300, 200, 150 }, new[] { saved.hs1, saved.hs2, saved.hs3 });
    }

    [Fact]
    public void GameStateLoadsFromATextAssetAndTheBarTakesItsSprites()
    {
        // The file is written under Resources beside the test binaries. loadGMAll takes its path
        // under Resources without the extension.
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "test");
        Directory.CreateDirectory(folder);
        SaveLoad.SaveGM(new GMXml { life = 4, man = 12, uScore = 900, mT = 3 }, Path.Combine(folder, "gm.xml"));
        GMXml state = SaveLoad.loadGMAll("test/gm");
        Directory.Delete(folder, true);
        Assert.Equal(new[] { 4, 12, 900, 3 }, new[] { state.life, state.man, state.uScore, state.mT });

        NewGame();
        game.user.setImg(3);
        game.user.setImg(-2);
        // After setImg(3) and then setImg(-2), the first image must show sprites[5] and the other
        // two sprites[0].
        Assert.Same(game.sprites[5], game.user.img[0].sprite);
        Assert.Same(game.sprites[0], game.user.img[1].sprite);
        Assert.Same(game.sprites[0], game.user.img[2].sprite);
    }
}
