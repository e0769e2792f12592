// Helpers for the tests: a fresh scene with its own save folder, and the screen's text.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly string save = Directory.CreateTempSubdirectory("game").FullName;

    protected GameManager Start()
    {
        GameManager manager = GameScene.Build(save);
        Commands.Wait(1);
        return manager;
    }

    protected static string[] Buttons()
    {
        return Host.drawn.Where(d => d.kind == "Button").Select(d => d.text).ToArray();
    }

    public void Dispose()
    {
        Assert.Empty(Host.errors);
        Directory.Delete(save, true);
    }
}
