// Helpers for the tests: a fresh scene with its own save folder, played through the start's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly string save = Directory.CreateTempSubdirectory("game").FullName;
    protected GameManager game;

    protected BallControl Ball { get { return game.balls[0]; } }

    /// <summary>The scene built and one second run: the main menu is up.</summary>
    protected void Start()
    {
        UnityEngine.Random.InitState(7);
        game = GameScene.Build(save);
        Commands.Wait(1);
    }

    /// <summary>A new game at stage 1, past Ready? and in play.</summary>
    protected void NewGame()
    {
        Start();
        Click("Play");
        Click("New Game");
        Ready();
    }

    protected static void Ready()
    {
        Commands.Wait(1);
        Click("Ready?");
        Commands.Wait(2.5f);
    }

    protected static void Click(string label)
    {
        if (!Commands.Click(label)) Assert.Fail(label + " is not on screen: " + Commands.Screen());
    }

    protected static string[] Buttons() { return Drawn("Button"); }
    protected static string[] Boxes() { return Drawn("Box"); }

    static string[] Drawn(string kind)
    {
        return Host.drawn.Where(d => d.kind == kind).Select(d => d.text).ToArray();
    }

    protected void Aim(float x, float z, float dx, float dz)
    {
        Ball.transform.position = new Vector3(x, 0.48f, z);
        Ball.direct = new Vector3(dx, 0f, dz);
    }

    protected List<gach> Bricks(int colour) { return game.brickList.Where(g => g.mau == colour).ToList(); }

    protected gach BrickAt(float x, float z)
    {
        return game.brickList.Single(g => g.transform.position.x == x && g.transform.position.z == z);
    }

    /// <summary>Pause (which saves the game), then Exit to the main menu.</summary>
    protected static void PauseAndExit()
    {
        Commands.Key(KeyCode.Escape);
        Click("Exit");
        Commands.Wait(0.5f);
    }

    /// <summary>Escape from the game-over, high-score or SPP screen, back to the main menu.</summary>
    protected static void EscapeToMenu()
    {
        Commands.Key(KeyCode.Escape);
        Commands.Wait(0.5f);
        Assert.Contains("Play", Buttons());
    }

    public void Dispose()
    {
        Assert.Empty(Host.errors);
        Directory.Delete(save, true);
    }
}
