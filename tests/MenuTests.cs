/*
 * Covers the first start and the main menu's navigation: the storage choice popup, the splash,
 * each mode button and its back button, saving on menu entry with a restart that loads it, and the
 * interstitial and achievements hooks, all checked through the text that GameSession's Do and
 * ToMainScreen return.
 */
using System.IO;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstStartAsksForTheSaveThenOpensTheMainMenuAtTheSplash()
    {
        using var session = new GameSession();
        // A fresh session has no save yet, so its startup output asks where to keep one.
        Assert.Contains("popup IdentityModePopup", session.Started);
        Assert.Contains("screen SplashScreen", session.Do("IdentityModePopup.LocalModeButtonAction"));
        string main = session.Do("SplashScreen.TapButtonAction");
        Assert.Contains("screen MainScreen", main);
        // A new save starts with 5 energy and nothing else.
        Assert.Contains("energyText: 5 | gemsText: 0 | lifeCapsulesText: 0 | plutoniumCapsulesText: 0", main);
    }

    [Fact]
    public void MenuButtonsOpenTheirScreensAndBackReturns()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // Each transition's output lists the sound played before the screen it shows.
        Assert.Contains("♪ Audio/uiBeep\nscreen StoryChapterSelectionScreen", session.Do("MainScreen.StoryModeButtonAction"));
        Assert.Contains("♪ Audio/uiBack\nscreen MainScreen", session.Do("StoryChapterSelectionScreen.BackButtonAction"));
        Assert.Contains("screen VersusMenuScreen", session.Do("MainScreen.VersusModeButtonAction"));
        Assert.Contains("screen MainScreen", session.Do("VersusMenuScreen.BackButtonAction"));
        Assert.Contains("screen GymScreen", session.Do("MainScreen.TrainingModeButtonAction"));
        // Gym item 3 serves as the gym's way back to the main menu.
        Assert.Contains("screen MainScreen", session.Do("GymScreen.GymMenuItemClick 3"));
        Assert.Contains("screen CollectionScreen", session.Do("MainScreen.CollectionButtonAction"));
        // The shop goes back to whichever screen opened it.
        Assert.Contains("screen ShopScreen", session.Do("UpperBarDecoration.ShopButtonAction"));
        Assert.Contains("screen CollectionScreen", session.Do("ShopScreen.BackButtonAction"));
    }

    [Fact]
    public void EachMenuEntrySavesAndTheNextStartLoadsWithoutAsking()
    {
        using var session = new GameSession();
        Assert.Contains("PriledexIdentity: Game saved successfully!", session.ToMainScreen());
        // The gems video adds 100 gems that must survive the restart below.
        session.Do("UpperBarDecoration.ShopButtonAction", "ShopScreen.VideoForGemsButtonAction");
        string restart = session.Restart();
        // A save already exists, so the storage choice is not offered again.
        Assert.DoesNotContain("IdentityModePopup", restart);
        Assert.Contains("gemsText: 100", session.Do("SplashScreen.TapButtonAction"));
    }

    [Fact]
    public void MenuEntryShowsTheInterstitialAndTheAchievementsButtonShowsThePlatformList()
    {
        using var session = new GameSession();
        Assert.Contains("Ads: time-based interstitial shown", session.ToMainScreen());
        Assert.StartsWith("> MainScreen.ShowAchievements\nAchievements: ", session.Do("MainScreen.ShowAchievements"));
    }
}
