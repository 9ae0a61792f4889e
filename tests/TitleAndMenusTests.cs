using Xunit;

public class TitleAndMenusTests
{
    [Fact]
    public void TitleBlinksThenATapShowsTheMainMenu()
    {
        var save = Play.NewSave();
        var output = Play.Run(save, "show\nwait 1\nshow\nclick GameStart\nshow");
        var first = output.Substring(0, output.IndexOf("> wait"));
        Assert.Contains("GameStart/TapStart [tap-start]", first);
        Assert.Contains("GameStart/TapStart [tap-start] (alpha", Play.Screen(output.Substring(0, output.IndexOf("> click"))));
        var screen = Play.Screen(output);
        Assert.DoesNotContain("GameStart", screen);
        Assert.Contains("Menus/MainMenu/Content/Coins \"9363636\"", screen);
    }
}
