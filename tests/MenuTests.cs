/*
 * Clicks through the main menu and its screens, checking the buttons and boxes drawn and the
 * screens GameManager.Abc switches on and off. It also checks the quit request, the sound and
 * board options and the ad toggle. Where a screen depends on save files, they are written to the
 * test's folder before Start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    const string Toggle = "Unity : Press to Hide";

    [Fact]
    public void StartShowsTheMainMenu()
    {
        Start();
        Assert.Equal(new[] { "Play", "High Score", "Option", "SPP", "Exit", Toggle }, Buttons());
    }

    [Fact]
    public void HighScoreShowsTheThreeBestScores()
    {
        // Scores saved straight to hs.Xml must show on the High Score screen in order.
        SaveLoad.SaveHS(new hsXml { hs1 = 300, hs2 = 200, hs3 = 100, lv = -1 }, Path.Combine(save, "hs.Xml"));
        Start();
        Click("High Score");
        Assert.Equal(new[] { "300", "200", "100" }, Boxes());
        EscapeToMenu();
    }

    [Fact]
    public void OptionsSwitchSoundAndBoardAndShowHelp()
    {
        Start();
        Click("Option");
        Click("Sound: ON");
        Click("Board: ON");
        Assert.Equal(new[] { "Sound: OFF", "Board: OFF", "Help", "Back" }, Buttons().Take(4));
        Click("Help");
        Assert.Contains(Boxes(), b => b.StartsWith("Instruction: Draw a bar"));
        Assert.True(game.Abc[9].activeSelf);
        Commands.Key(KeyCode.Escape);
        Assert.False(game.Abc[9].activeSelf);
        Click("Back");
        Commands.Wait(0.5f);
        // Sounds are cleared after leaving Options, so any sound recorded later would come from
        // the new game, which Sound: OFF must keep silent.
        Host.sounds.Clear();
        Click("Play");
        Click("New Game");
        Ready();
        Assert.Empty(Host.sounds);
        // With Board off, the leading empty box is no longer drawn, so the boxes begin with the
        // score.
        Assert.Equal(new[] { "0", "", "3", "Level 1" }, Boxes());
    }

    [Fact]
    public void SppShowsItsScreenUntilEscape()
    {
        Start();
        Click("SPP");
        Assert.True(game.Abc[13].activeSelf);
        Assert.Equal(new[] { Toggle }, Buttons());
        EscapeToMenu();
        Assert.False(game.Abc[13].activeSelf);
    }

    [Fact]
    public void ExitQuits()
    {
        Start();
        Click("Exit");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void AdToggleFlipsItsLabelAndRaisesTheEvent()
    {
        Start();
        CallAdmobVS ad = Camera.main.GetComponent<CallAdmobVS>();
        bool? told = null;
        ad.AdmobStateChanged += showing => told = showing;
        Click("High Score");
        // The ad starts shown. The toggle hides it, raises AdmobStateChanged with false and
        // relabels the button to Show.
        Click(Toggle);
        Assert.False(ad.IsAdmobShowing);
        Assert.False(told);
        Assert.Contains("Unity : Press to Show", Buttons());
    }

    [Theory]
    [InlineData(1, new[] { "Load", "New Game", "Stage", "Back" })]
    [InlineData(0, new[] { "New Game", "Stage", "Back" })]
    public void PlayOffersLoadOnlyWhileTheSavedGameFlagIsSet(int flag, string[] menu)
    {
        // A game file is saved in both cases, so only the ld flag in hs.Xml decides whether Load
        // is offered.
        SaveLoad.SaveGM(new GMXml { ms = true, bang = true }, Path.Combine(save, "a1.Xml"));
        SaveLoad.SaveHS(new hsXml { lv = -1, ld = flag }, Path.Combine(save, "hs.Xml"));
        Start();
        Click("Play");
        Assert.Equal(menu, Buttons().Take(menu.Length));
    }
}
