/*
 * Checks the character collection, unlocking and levelling by playing a GameSession: each test
 * sends actions through Do or Restart, asserts on the text the game printed meanwhile, and reads
 * the save file through Save to confirm what was stored. Values set directly on
 * Game.PersistentData show up in the next actions without being saved first. Restart instead
 * writes its changes into the save file and starts the game over. The last test uses a bare
 * PersistentData with no session, to pin down the promotion arithmetic on its own.
 */
using System.Linq;
using Xunit;

public class CharacterTests
{
    [Fact]
    public void CollectionListsEveryCharacterAndShowsTheOnePressed()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Assert.Contains("[2] Storm Hawk Lv 1, [3] Night Wolf Lv 1 (silhouette), [4] Stone Golem Lv 1 (silhouette)", session.Do("MainScreen.CollectionButtonAction"));
        string fox = session.Do("CharacterButton[0].CharacterButtonAction");
        Assert.Contains("Experience 0/100 | descriptionInfoText: Red Fox: fast", fox);
        Assert.Contains("model RedFox(Clone)", fox);
        Assert.Contains("descriptionInfoText: A fighter of the tournament.", session.Do("CharacterButton[1].CharacterButtonAction"));
        Assert.Contains("Night Wolf | levelInfoText: Not obtained yet | [unlockButton]", session.Do("CharacterButton[3].CharacterButtonAction"));
    }

    [Fact]
    public void UnlockTakesAThousandGemsAndSelectsTheNewCharacter()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        session.Game.PersistentData.gems = 1000;
        session.Do("MainScreen.CollectionButtonAction", "CharacterButton[0].CharacterButtonAction");
        // Character 0 is already owned, so the unlock action is refused even with enough gems.
        Assert.Contains("UnlockButtonAction cannot be used now", session.Do("CollectionScreen.UnlockButtonAction"));
        session.Game.PersistentData.gems = 999;
        // With one gem short of the price, the popup still opens but its accept button is off; it
        // is closed here before the try with the full price.
        session.Do("CharacterButton[3].CharacterButtonAction");
        Assert.Contains("caption: Unlock Night Wolf for 1000 gems? | characterButton Portraits/NightWolf | [acceptButton off]", session.Do("CollectionScreen.unlockButton"));
        session.Do("CharacterUnlockPopup.closeButton");
        session.Game.PersistentData.gems = 1000;
        session.Do("CollectionScreen.UnlockButtonAction");
        // Accepting spends exactly the price, so 1000 gems leave 0, and the new character is
        // selected and written to the save at level 1.
        string unlocked = session.Do("CharacterUnlockPopup.acceptButton");
        Assert.Contains("Night Wolf | levelInfoText: Level 1 /", unlocked);
        Assert.Contains("gemsText: 0 |", unlocked);
        Assert.Contains("[3] Night Wolf Lv 1, [4]", unlocked);
        Assert.Equal(1, session.Save.GetCharacterData(3).level);
    }

    [Fact]
    public void LevelUpsAreShownInTurnAndSavedAfterTheLast()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // Each point total equals what the next level costs from the current level: 100 at level 1
        // (as "Experience 0/100" shows) and 400 at level 4. So every character gains exactly one
        // level on this start.
        string start = session.Restart(data =>
        {
            data.unlockedCharacters[0].experience = 100;
            foreach (var c in data.unlockedCharacters.Skip(1)) { c.level = 4; c.experience = 400; }
        });
        Assert.Contains("levelText: Red Fox reached level 2! | characterButton Portraits/RedFox Lv 2", start);
        // Popups come one per accept, in character order. Only the first character to reach level
        // 5 reports the achievement, and the save happens only after the last accept.
        string bear = session.Do("LevelUpPopup.acceptButton");
        Assert.Contains("Iron Bear reached level 5! | characterButton Portraits/IronBear Lv 5", bear);
        Assert.Contains("Achievements: unlocked ACHIEVEMENT_ID_LEVEL5", bear);
        string hawk = session.Do("LevelUpPopup.acceptButton");
        Assert.Contains("Storm Hawk reached level 5!", hawk);
        Assert.DoesNotContain("Achievements: unlocked", hawk);
        Assert.Contains("Game saved", session.Do("LevelUpPopup.acceptButton"));
        Assert.Equal(new[] { 2, 5, 5 }, session.Save.unlockedCharacters.Select(c => c.level));
        Assert.True(session.Save.achievements[1]);
        session.Restart();
        Assert.Contains("Achievements: ACHIEVEMENT_ID_LEVEL5\n", session.Do("SplashScreen.TapButtonAction", "MainScreen.ShowAchievements"));
    }

    [Fact]
    public void PromotionCarriesTheRestStopsAtFiveAndSkipsLockedCharacters()
    {
        var data = new PersistentData();
        data.AddExperiencePoints(0, 250);
        data.AddExperiencePoints(1, 5000);
        data.AddExperiencePoints(4, 500);
        // Only indexes that gained a level are yielded. Index 4 was never unlocked, so its points
        // create no entry.
        Assert.Equal(new[] { 0, 1 }, data.PromoteCharacters().ToList());
        // 250 minus the 100 needed for level 2 leaves 150, which is short of the next step, so the
        // character stays at level 2.
        Assert.Equal((2, 150), (data.GetCharacterData(0).level, data.GetCharacterData(0).experience));
        // Going from level 1 to level 5 takes 1000 of the 5000 points. The other 4000 are kept
        // because five is the cap.
        Assert.Equal((5, 4000), (data.GetCharacterData(1).level, data.GetCharacterData(1).experience));
        Assert.Null(data.GetCharacterData(4));
        // A second call finds nothing left to promote, so it yields no indexes.
        Assert.Empty(data.PromoteCharacters());
    }
}
