using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Start();
        Assert.Equal(new[] { "Play", "High Score", "Option", "SPP", "Exit" }, Buttons());
    }
}
