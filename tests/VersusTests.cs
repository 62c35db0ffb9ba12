/*
 * xUnit tests drive a GameSession with scripted action strings and check the text log that each Do
 * call returns. Arcade plays the menu path that starts a fight, and the tests cover the fight
 * start, pausing, the end popup with its buttons, battle stats and the energy check. Session state
 * carries across Do calls within a test, so each step depends on the ones before it.
 */
using Xunit;

public class VersusTests
{
    /// <summary>
    /// Runs the full path from the main screen into a fight, taking the first character and stage
    /// 1, and returns the combined log. The session must already be on the main screen.
    /// </summary>
    static string Arcade(GameSession s) => s.Do("MainScreen.VersusModeButtonAction", "VersusMenuScreen.ArcadeButtonAction",
        "CharacterButton[0].CharacterButtonAction", "CharacterPickScreen.ContinueButtonAction",
        "StagePickScreen.StageButtonAction 1", "StagePickScreen.ContinueButtonAction");

    /// <summary>
    /// Reward tiers by foe level: 4 or more gives 50, 2 or 3 gives 35, anything lower gives 20. For
    /// example, a level 3 foe gives 35.
    /// </summary>
    static int Experience(int foeLevel) => foeLevel >= 4 ? 50 : foeLevel >= 2 ? 35 : 20;

    [Fact]
    public void ArcadeStartsAFightAgainstAFoeAtThePlayersLevelOrOneAbove()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // The restart sets the first character to level 3, and the splash tap below must come
        // before Arcade's menu actions.
        session.Restart(data => data.unlockedCharacters[0].level = 3);
        session.Do("SplashScreen.TapButtonAction");
        string fight = Arcade(session);
        Assert.Contains("== scene UFEPreloader ==\nUFE: fight begins on Rooftop\nUFE: player 1 Red Fox, life 1000/1000\nUFE:   move Jab (GameCharacterMove)", fight);
        Assert.Contains("move Fox Spin (GameCharacterMove) links to: Fox Tail; after: Fox Claw", fight);
        Assert.Contains("move Nine Tails (GameCharacterMove)", fight);
        // With the player at level 3, the foe must be at level 3 or 4.
        Assert.InRange(session.Game.FightManager.FoeEffectiveLevel, 3, 4);
        Assert.Equal(4, session.Game.PersistentData.currentEnergy);
        // The round banner is fully opaque after one wait and gone after two more.
        Assert.Contains("round banner alpha 1.00", session.Do("wait 1"));
        Assert.DoesNotContain("round banner", session.Do("wait 2"));
    }

    [Fact]
    public void PauseShowsItsPopupWithOptionsAndReturnToTheMainScreen()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Arcade(session);
        // The arguments are the attacking player and the damage; damage 0 is logged as a miss.
        Assert.Contains("Red Fox attacks with Jab: hit for 300", session.Do("UFE.Attack 1 300"));
        Assert.Contains("attacks with Jab: miss", session.Do("UFE.Attack 2 0"));
        Assert.Contains("popup PauseGamePopup", session.Do("UFE.PauseGame true"));
        Assert.Contains("attack refused: the game is paused", session.Do("UFE.Attack 1 300"));
        Assert.Contains("UFE: game resumed", session.Do("PauseGamePopup.closeButton"));
        session.Do("UFE.PauseGame true");
        Assert.Contains("popup SettingsPopup", session.Do("PauseGamePopup.ShowOptionsPopup"));
        // Closing the settings popup leads back to the pause popup, whose return action opens the
        // main screen.
        Assert.Contains("screen MainScreen", session.Do("SettingsPopup.closeButton", "PauseGamePopup.ReturnToMainMenu"));
    }

    [Fact]
    public void TheEndPopupShowsTheResultAndLeadsToRetryCharactersOrTheMainMenu()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Arcade(session);
        session.Do("UFE.Attack 2 300");
        // 300 plus 700 equals player 1's full life of 1000, so this attack ends the fight as a
        // loss.
        string lost = session.Do("UFE.Attack 2 700");
        Assert.Contains("popup VersusModeEndPopup: titleText: You lose! | experienceText: No experience", lost);
        Assert.Contains("UFE: fight begins on Rooftop\nUFE: player 1 Red Fox, life 1000/1000", session.Do("VersusModeEndPopup.RetryButtonAction"));
        // 600 plus 400 takes the foe's 1000 life after the retry, so player 1 wins.
        string won = session.Do("UFE.Attack 1 600", "UFE.Attack 1 400");
        int experience = Experience(session.Game.FightManager.FoeEffectiveLevel);
        Assert.Contains($"titleText: You win! | experienceText: +{experience} experience", won);
        Assert.Contains("screen MainScreen", won = session.Do("VersusModeEndPopup.MainMenuButtonAction"));
        Assert.Contains("popup MessageBoxPopup: title: Experience", won);
        // The reward shown in the popup must also be stored on the saved character.
        Assert.Equal(experience, session.Save.unlockedCharacters[0].experience);
        session.Do("MessageBoxPopup.acceptButton");
        // A loss gives no experience, so no level-up popup opens over the menu later.
        Arcade(session);
        // In online mode the end popup hides the repeat button and refuses the retry and character
        // actions.
        session.Game.gameMode = PlayMode.Online;
        Assert.DoesNotContain("[repeatButton]", session.Do("UFE.Attack 2 1000"));
        Assert.Contains("RetryButtonAction cannot be used now", session.Do("VersusModeEndPopup.RetryButtonAction"));
        Assert.Contains("CharacterButtonAction cannot be used now", session.Do("VersusModeEndPopup.CharacterButtonAction"));
        session.Do("VersusModeEndPopup.MainMenuButtonAction");
        Arcade(session);
        session.Do("UFE.Attack 1 1000");
        Assert.Contains("screen CharacterPickScreen", session.Do("VersusModeEndPopup.CharacterButtonAction"));
        Arcade(session);
        session.Do("UFE.Attack 1 1000");
        Assert.DoesNotContain("MessageBoxPopup", session.Do("VersusModeEndPopup.MainMenuButtonAction"));
    }

    [Fact]
    public void BattleStatsCountHitsPerAttackAndTheLongestRunOfOwnHits()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Arcade(session);
        string end = session.Do("UFE.Attack 1 500", "UFE.Attack 1 500");
        // Two hits from two attacks give 100% accuracy and a run of 2.
        Assert.Contains("Hits / You: 2 / Foe: 0 | statsText_Right: Accuracy / You: 100% / Foe: 0% | statsText_ComboInfo: Best combo: 2", end);
        session.Do("VersusModeEndPopup.RetryButtonAction");
        // A miss or a foe's miss keeps the run; a foe's hit ends it.
        end = session.Do("UFE.Attack 1 100", "UFE.Attack 1 100", "UFE.Attack 2 100", "UFE.Attack 1 100",
            "UFE.Attack 1 0", "UFE.Attack 2 0", "UFE.Attack 1 100", "UFE.Attack 1 600");
        // Player 1 makes 6 attacks with 5 hits, which rounds to 83%, and the foe hits once in 2
        // attacks, 50%. The first run reaches 2 and ends at the foe's hit. The next run goes hit,
        // own miss, foe miss, hit, hit, which makes 3.
        Assert.Contains("Hits / You: 5 / Foe: 1 | statsText_Right: Accuracy / You: 83% / Foe: 50% | statsText_ComboInfo: Best combo: 3", end);
    }

    [Fact]
    public void WithoutEnergyTheFightIsRefusedAndAVideoRechargesTwo()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // With zero energy, Arcade ends on the insufficient-energy popup instead of starting a
        // fight.
        session.Restart(data => data.currentEnergy = 0);
        session.Do("SplashScreen.TapButtonAction");
        Assert.Contains("popup InsufficientEnergyPopup", Arcade(session));
        string video = session.Do("InsufficientEnergyPopup.VideoButtonAction");
        Assert.Contains("Ads: rewarded video watched (energyFromPopup)", video);
        Assert.DoesNotContain("popup InsufficientEnergyPopup", video);
        // One video raises the energy from 0 to 2 and closes the popup.
        Assert.Equal(2, session.Save.currentEnergy);
    }
}
