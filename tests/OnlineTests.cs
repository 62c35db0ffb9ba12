/*
 * Checks the online path: the create and join buttons of the online popup each set the play mode
 * and the host role, and the end-of-fight popup shown to an online client.
 */
using Xunit;

public class OnlineTests
{
    [Fact]
    public void OnlineCreateAndJoinSetTheRoleAndLoadTheOnlineMenu()
    {
        foreach ((string action, bool host) in new[] { ("CreateGameButtonAction", true), ("JoinToGameButtonAction", false) })
        {
            using var session = new GameSession();
            session.ToMainScreen();
            // Starting from the opposite role proves the button itself sets isNetworkHost.
            session.Game.isNetworkHost = !host;
            Assert.Contains("popup OnlineModePopup", session.Do("MainScreen.VersusModeButtonAction", "VersusMenuScreen.OnlineButtonAction"));
            Assert.Contains("== scene OnlineMenu ==", session.Do("OnlineModePopup." + action));
            Assert.Equal((PlayMode.Online, host), (session.Game.gameMode, session.Game.isNetworkHost));
        }
    }

    [Fact]
    public void OnlineEndPopupHidesRetryAndJudgesTheClientByPlayerTwo()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        session.Do("MainScreen.VersusModeButtonAction", "VersusMenuScreen.ArcadeButtonAction", "CharacterButton[0].CharacterButtonAction",
            "CharacterPickScreen.ContinueButtonAction", "StagePickScreen.ContinueButtonAction");
        // Mode and role are switched after the arcade fight has begun, so only the end popup sees
        // them.
        session.Game.gameMode = PlayMode.Online;
        session.Game.isNetworkHost = false;
        string end = session.Do("UFE.Attack 2 1000");
        // Player two lands the only hit and the client is that side, so the client wins and its
        // hits read 1.
        Assert.Contains("titleText: You win!", end);
        Assert.Contains("statsText_Left: Hits / You: 1 / Foe: 0", end);
        Assert.DoesNotContain("repeatButton", end);
        Assert.DoesNotContain("charactersButton", end);
    }
}
