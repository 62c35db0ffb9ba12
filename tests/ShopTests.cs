/*
 * Covers the rewards economy: the shop videos, the three-capsule daily reward and the random
 * character prize, including its top-level gem payout and the last-character achievement. Worth
 * folds a save into one number so a test can see that a capsule item paid something without
 * knowing which reward it drew. Owned builds owned-character lists from ids 0 to 4, and Prize
 * shows a random-character item of a given level and accepts it.
 */
using System;
using System.Linq;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Sums energy, gems, both capsule counts and every owned character's level.
    /// </summary>
    static int Worth(PersistentData d) => d.currentEnergy + d.gems + d.lifeCapsules + d.plutoniumCapsules + d.unlockedCharacters.Sum(c => c.level);

    static PersistentCharacterData[] Owned(Func<int, bool> which, int level) =>
        Enumerable.Range(0, 5).Where(which).Select(i => new PersistentCharacterData { identifier = i, level = level }).ToArray();

    static string Prize(GameSession session, int level)
    {
        // The item popup is shown directly rather than through a capsule, so the prize is the only
        // thing granted.
        PopupManager.Instance.ShowPopup<RewardCapsuleItemPopup>().ObtainRewardItem(new RewardCapsuleItem(RewardCapsuleItemType.RandomCharacter, level));
        return session.Do("RewardCapsuleItemPopup.acceptButton");
    }

    [Fact]
    public void ShopVideosGrantEnergyGemsAndCapsulesAndSave()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        session.Game.PersistentData.currentEnergy = 2;
        session.Do("UpperBarDecoration.ShopButtonAction");
        // One energy video raises 2 to 4; the second one below lands on 5.
        Assert.Contains("energyText: 4 |", session.Do("ShopScreen.VideoForEnergyButtonAction"));
        Assert.Contains("energyText: 5 | gemsText: 100 | lifeCapsulesText: 1 | plutoniumCapsulesText: 1", session.Do("ShopScreen.VideoForEnergyButtonAction",
            "ShopScreen.VideoForGemsButtonAction", "ShopScreen.VideoForPuButtonAction", "ShopScreen.VideoForHealthButtonAction"));
        PersistentData s = session.Save;
        Assert.Equal((5, 100, 1, 1), (s.currentEnergy, s.gems, s.lifeCapsules, s.plutoniumCapsules));
    }

    [Fact]
    public void DailyRewardGivesThreeCapsulesInTurnOncePerDay()
    {
        using var session = new GameSession();
        Assert.Contains("[dailyRewardButton]", session.ToMainScreen());
        string claim = session.Do("MainScreen.DailyRewardButtonAction");
        // Claiming hides the daily button at once.
        Assert.DoesNotContain("[dailyRewardButton]", claim);
        Assert.Contains("popup DailyRewardPopup", claim);
        string beneath = session.Do("MainScreen.VersusModeButtonAction", "UpperBarDecoration.ShopButtonAction");
        // While the daily popup is up, the main screen and the upper bar refuse input.
        Assert.Contains("MainScreen.VersusModeButtonAction cannot be used now", beneath);
        Assert.Contains("UpperBarDecoration.ShopButtonAction cannot be used now", beneath);
        for (int capsule = 0; capsule < 3; capsule++)
        {
            Assert.Contains("popup RewardCapsulePopup: [capsulePrefab] | [acceptButton] | [closeButton]\nlights off", session.Do($"DailyRewardPopup.CapsuleButtonAction {capsule}"));
            // A capsule already opened is refused, then a wait lets its items appear.
            Assert.Contains("cannot be used now", session.Do($"DailyRewardPopup.CapsuleButtonAction {capsule}", "wait 1"));
            for (int item = 0; item < 2; item++)
            {
                // Each capsule yields two items, and accepting each must raise Worth.
                int worth = Worth(session.Save);
                session.Do("RewardCapsuleItemPopup.acceptButton");
                Assert.True(Worth(session.Save) > worth);
            }
            string after = session.Do("wait 1");
            if (capsule < 2)
            {
                Assert.Contains("[rewardCapsuleGroup off] | [videoButton]", after);
                // The next capsule stays refused until the video is watched.
                Assert.Contains("cannot be used now", session.Do($"DailyRewardPopup.CapsuleButtonAction {capsule + 1}"));
                session.Do("DailyRewardPopup.VideoButtonAction");
            }
            else
            {
                Assert.DoesNotContain("popup DailyRewardPopup", after);
            }
        }
        session.Restart();
        Assert.DoesNotContain("[dailyRewardButton]", session.Do("SplashScreen.TapButtonAction"));
        // Moving the last claim back 86400000 ms, one day, brings the button back.
        session.Restart(data => data.timestampOfLastDailyReward -= 86400000);
        Assert.Contains("[dailyRewardButton]", session.Do("SplashScreen.TapButtonAction"));
    }

    [Fact]
    public void CharacterPrizeUnlocksAddsLevelsUpToFiveOrGivesGems()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        PersistentData data = session.Game.PersistentData;
        data.unlockedCharacters = Owned(i => false, 1);
        Prize(session, 3);
        // With nothing owned the prize unlocks one character at the prize's level 3.
        Assert.Equal(3, Assert.Single(session.Save.unlockedCharacters).level);
        data.unlockedCharacters = Owned(i => true, 4);
        Prize(session, 2);
        // Everyone at 4 plus a level-2 prize gives one character 5, not 6.
        Assert.Equal(new[] { 4, 4, 4, 4, 5 }, session.Save.unlockedCharacters.Select(c => c.level).OrderBy(l => l));
        Array.ForEach(data.unlockedCharacters, c => c.level = 5);
        // With every character at 5 the prize turns into 200 gems.
        Assert.Contains("top level, so you get 200 gems.", Prize(session, 1));
        Assert.Equal(200, session.Save.gems);
    }

    [Fact]
    public void GettingTheLastCharacterUnlocksTheAchievementOnce()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        for (int round = 0; round < 2; round++)
        {
            PopupManager.Instance.ShowPopup<RewardCapsulePopup>().RewardCapsule = RewardCapsule.GenerateDailyRewardCapsuleLast();
            string shown = session.Do("wait 2", "RewardCapsuleItemPopup.acceptButton");
            // The prize shown becomes the one character missing.
            int prize = session.Game.CharacterManager.GetAllCharacters().First(c => shown.Contains($"characterButton {c.Portrait.name} Lv")).Identifier;
            // Everyone but the shown prize is owned, so accepting it completes the roster.
            session.Game.PersistentData.unlockedCharacters = Owned(i => i != prize, 1);
            string got = shown + session.Do("RewardCapsuleItemPopup.acceptButton");
            // Only the first completion reports the achievement; the second round repeats the
            // setup and must stay silent.
            Assert.Equal(round == 0, got.Contains("Achievements: unlocked"));
        }
    }
}
