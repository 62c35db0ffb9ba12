/*
 * Drives the gym through a GameSession by sending named actions to Do and checking the text it
 * returns, reading the live PersistentData through session.Game and the stored save through
 * session.Save. Training builds a session with a run already under way by back-dating its start,
 * so tests reach the finished, skippable or occupied states without real waiting. The tests cover
 * starting a run, collecting its experience, the gem and video skips, and practice fights.
 */
using System;
using System.Linq;
using Extensions.System;
using Object = UnityEngine.Object;
using Xunit;

public class GymTests
{
    /// <summary>
    /// The start is set minutesAgo in the past against the 02:24:00 (144-minute) countdown, so 140
    /// leaves four minutes and 0 leaves the whole run; the caller owns the returned session and
    /// disposes it.
    /// </summary>
    static GameSession Training(int character, double minutesAgo, int gems = 0)
    {
        var session = new GameSession();
        session.ToMainScreen();
        // Gems are set before the gym opens so the skip test starts from a known balance.
        session.Game.PersistentData.gems = gems;
        session.Game.PersistentData.StartTraining(character, DateTime.UtcNow.AddMinutes(-minutesAgo));
        session.Do("MainScreen.TrainingModeButtonAction");
        return session;
    }

    [Fact]
    public void TrainShowsTheCharacterInTheGymWithACountdown()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        session.Do("MainScreen.TrainingModeButtonAction", "wait 10");
        Assert.Contains("[1] Iron Bear Lv 1, [2] Storm Hawk Lv 1\n", session.Do("GymScreen.GymMenuItemClick 1"));
        // Pressing Train with nothing picked only prompts for a character and starts nothing.
        Assert.StartsWith("> CharacterTrainScreen.TrainButtonAction\nscreen CharacterTrainScreen: selectedCharacterNameText: Pick a character", session.Do("CharacterTrainScreen.TrainButtonAction"));
        Assert.Contains("model IronBear(Clone)", session.Do("CharacterButton[1].CharacterButtonAction"));
        // Timestamps taken on both sides of the Train press bracket the saved start, since its
        // exact millisecond can't be predicted.
        long before = DateTime.UtcNow.ToUnixMillisecs();
        string gym = session.Do("CharacterTrainScreen.TrainButtonAction");
        Assert.InRange(session.Save.trainingStartTimestamp, before, DateTime.UtcNow.ToUnixMillisecs());
        // Clicking the same gym item while the run is going opens the occupied popup instead of
        // the train screen.
        Assert.Contains("popup TrainingOccupiedPopup", session.Do("GymScreen.GymMenuItemClick 1"));
        // One second after the countdown starts from 02:24:00.
        Assert.Contains("trainingCharacterTime: 02:23:59 | trainingCharacterDisplay Portraits/IronBear", gym);
    }

    [Fact]
    public void FinishedTrainingGivesExperienceThenTheLevelUps()
    {
        using var session = Training(2, 140);
        Assert.DoesNotContain("Training complete", session.Do("wait 5"));
        // With 140 of 144 minutes gone a wait of 5 does not finish the run; shortening it by 5
        // pushes it past the end, so the next wait completes it.
        session.Game.PersistentData.DecreaseTrainingTime(5);
        string done = session.Do("wait 5");
        Assert.Contains("Training complete | caption: Storm Hawk finished training and gained 1000", done);
        Assert.DoesNotContain("trainingCharacterTime", done);
        Assert.Contains("Storm Hawk reached level 5!", session.Do("MessageBoxPopup.acceptButton"));
        // Completion frees the training slot back to -1, and the level-up message only appears
        // once the first message box is accepted.
        Assert.Equal(-1, session.Save.trainingCharacterIdentifier);
        Assert.Equal(5, session.Save.GetCharacterData(2).level);
    }

    [Fact]
    public void FullSkipNeedsFiveHundredGemsAndTheVideoSkipsHalfAnHour()
    {
        using var session = Training(0, 0, 499);
        // 499 gems, one short of the full-skip price, leaves that button off while the partial
        // video skip still works.
        Assert.Contains("popup TrainingSkipPopup: [skipFullButton off]", session.Do("GymScreen.GymMenuItemClick 2"));
        Assert.DoesNotContain("popup TrainingSkipPopup", session.Do("TrainingSkipPopup.SkipPartialButtonAction"));
        // Worked: 144 minutes minus the 30 skipped is 114; the lower bound allows for time passing
        // during the test.
        Assert.InRange(session.Game.PersistentData.RemainingTrainingTime(DateTime.UtcNow).TotalMinutes, 113.5, 114);
        session.Game.PersistentData.gems = 500;
        session.Do("GymScreen.fastForwardButton");
        string full = session.Do("TrainingSkipPopup.skipFullButton", "wait 5");
        Assert.Contains("Red Fox finished training", full);
        // With exactly 500 gems the full skip spends all of them.
        Assert.Equal(0, session.Save.gems);
    }

    [Fact]
    public void PracticeFightsOnTheInfinityStageWithoutSpendingEnergy()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // With no run in progress item 2 leads to the character pick screen, so the item 0 click
        // after it is refused.
        Assert.Contains("GymMenuItemClick cannot be used now", session.Do("MainScreen.TrainingModeButtonAction", "GymScreen.GymMenuItemClick 2", "GymScreen.GymMenuItemClick 0"));
        Assert.Contains("popup MessageBoxPopup: title: There is no character selected.", session.Do("CharacterPickScreen.ContinueButtonAction"));
        session.Do("MessageBoxPopup.acceptButton", "CharacterButton[0].CharacterButtonAction");
        // Continue waits for a second pick that is still loading.
        Object.FindObjectsOfType<CharacterButton>().First(b => b.IsResponsive && b.LinkedCharacter?.Identifier == 2).CharacterButtonAction();
        Object.FindObjectOfType<CharacterPickScreen>().ContinueButtonAction();
        Assert.Contains("popup MessageBoxPopup: title: There is no character selected.", session.Do("wait 1"));
        Assert.Contains("UFE: fight begins on Infinity Arena\nUFE: player 1 Storm Hawk", session.Do("MessageBoxPopup.acceptButton", "CharacterPickScreen.ContinueButtonAction"));
        // Energy stays at its starting 5, so the practice fight cost nothing.
        Assert.Equal(5, session.Game.PersistentData.currentEnergy);
    }
}
