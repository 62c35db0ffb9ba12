/*
 * Tests survival mode: a team of exactly three fights combats in a row, each member's health
 * carries between fights with a partial heal on continue, experience and an achievement are paid
 * out, and continuing needs energy. Team opens survival, picks the first three characters and
 * starts the first fight.
 */
using Xunit;

public class SurvivalTests
{
    /// <summary>
    /// Buttons 0, 1 and 2 pick Red Fox, Iron Bear and Storm Hawk, so Red Fox fights first.
    /// </summary>
    static string Team(GameSession s) => s.Do("MainScreen.VersusModeButtonAction", "VersusMenuScreen.SurvivalButtonAction",
        "CharacterButton[0].CharacterButtonAction", "CharacterButton[1].CharacterButtonAction",
        "CharacterButton[2].CharacterButtonAction", "TeamPickScreen.ContinueButtonAction");

    [Fact]
    public void TheTeamPickTakesExactlyThreeAndStartsWithTheFirstMember()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // A fourth character is unlocked so a pick can be swapped.
        session.Restart(data => data.UnlockCharacter(3, 1));
        session.Do("SplashScreen.TapButtonAction", "MainScreen.VersusModeButtonAction");
        Assert.Contains("selectedTeamText: Pick three characters", session.Do("VersusMenuScreen.SurvivalButtonAction"));
        session.Do("CharacterButton[2].CharacterButtonAction", "CharacterButton[1].CharacterButtonAction");
        // Continue with only two picked is refused and just repeats the selection.
        Assert.Contains("selectedTeamText: Storm Hawk, Iron Bear\n", session.Do("TeamPickScreen.ContinueButtonAction"));
        // Tapping a picked character again removes it.
        Assert.Contains("selectedTeamText: Storm Hawk\n", session.Do("CharacterButton[1].CharacterButtonAction"));
        string full = session.Do("CharacterButton[0].CharacterButtonAction", "CharacterButton[3].CharacterButtonAction", "CharacterButton[1].CharacterButtonAction");
        // The team keeps the order of picking, not the button order.
        Assert.Contains("selectedTeamText: Storm Hawk, Red Fox, Night Wolf\n", full);
        Assert.Matches("== scene UFEPreloader ==\nUFE: fight begins on .*\nUFE: player 1 Storm Hawk", session.Do("TeamPickScreen.ContinueButtonAction"));
        // Starting the run spent one of the 5 energy.
        Assert.Equal(4, session.Game.PersistentData.currentEnergy);
    }

    [Fact]
    public void BetweenFightsTheTeamShowsItsHealthAndContinueHealsTheLiving()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Team(session);
        // The foe's 300 hit leaves Red Fox at 70 % before the win.
        string won = session.Do("UFE.Attack 2 300", "UFE.Attack 1 1000");
        Assert.Contains("titleText: You win! | subtitleText: Combats won: 1 / Experience: 20", won);
        Assert.Contains("portrait Portraits/RedFox 70 % | portrait Portraits/IronBear 100 % | portrait Portraits/StormHawk 100 % | [winGroup] | [continueButton]", won);
        // Worked: continuing heals the living member from 700 to 800 of 1000 before the next
        // fight.
        Assert.Matches("player 1 Red Fox, life 800/1000(.|\n)*player 2 .*, life 1000/1000", session.Do("SurvivalModeEndPopup.continueButton"));
        Assert.Equal(0.8f, session.Game.SurvivalModeManager.GetCharacterStatus(0).Item2, 3);
        string lost = session.Do("UFE.Attack 2 1000");
        Assert.Contains("titleText: You lose! | subtitleText: Combats won: 1 / Experience: 20", lost);
        // The defeated member is shown at 0 % and crossed out.
        Assert.Contains("portrait Portraits/RedFox 0 % crossed out | portrait Portraits/IronBear 100 %", lost);
        Assert.Contains("screen MainScreen", session.Do("SurvivalModeEndPopup.RetreatButtonAction"));
    }

    [Fact]
    public void GameOverPaysEveryMemberAndCombatEightUnlocksItsAchievementOnce()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Team(session);
        // Setting the counter to 6 makes the next two wins combats seven and eight.
        session.Game.SurvivalModeManager.currentCombat = 6;
        Assert.Contains("Ads: skippable video shown", session.Do("UFE.Attack 1 1000"));
        string eighth = session.Do("SurvivalModeEndPopup.ContinueButtonAction", "UFE.Attack 1 1000");
        Assert.Contains("Achievements: unlocked YOUR_ACHIEVEMENT_ID", eighth);
        // The eighth combat's win shows no ad, unlike the win before it.
        Assert.DoesNotContain("Ads: skippable video shown", eighth);
        Assert.True(session.Save.achievements[3]);
        string end = "";
        for (int i = 0; i < 3; i++)
            end += session.Do("SurvivalModeEndPopup.ContinueButtonAction", "UFE.Attack 2 1000");
        Assert.Contains("titleText: Game over | subtitleText: Combats won: 8 / Experience: 40 |", end);
        Assert.DoesNotContain("Achievements: unlocked", end);
        // With no living member, Continue is refused.
        Assert.Contains("ContinueButtonAction cannot be used now", session.Do("SurvivalModeEndPopup.ContinueButtonAction"));
        session.Do("SurvivalModeEndPopup.RetreatButtonAction");
        // Each owned character is paid the run's 40 experience.
        Assert.All(session.Save.unlockedCharacters, c => Assert.Equal(40, c.experience));
    }

    [Fact]
    public void ContinueWithoutEnergyIsRefusedAndStartsNoFight()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Team(session);
        // Energy is emptied mid-run so the win below leads to a continue that needs energy.
        session.Game.PersistentData.currentEnergy = 0;
        session.Do("UFE.Attack 1 1000");
        string refused = session.Do("SurvivalModeEndPopup.ContinueButtonAction");
        Assert.Contains("popup InsufficientEnergyPopup", refused);
        // The refusal starts no new fight.
        Assert.DoesNotContain("UFEPreloader", refused);
    }
}
