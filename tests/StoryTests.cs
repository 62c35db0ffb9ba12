/*
 * Tests story mode: chapter unlocking, the team pick, combat nodes that carry each member's health
 * between fights, reward nodes, full and partial chapter rewards, losing a chapter, the
 * six-chapter prestige reset, and healing. InChapter rewrites the save through Restart to drop the
 * player into a chapter with a chosen team health and set of traversed nodes. Fight and Win then
 * drive one node's battle by its button index, the chosen member and the attacks to run.
 */
using System.Linq;
using Xunit;

public class StoryTests
{
    static string[] Story(int chapter) => new[] { "MainScreen.StoryModeButtonAction",
        $"StoryChapterSelectionScreen.ChapterButtonAction {chapter}", "StoryChapterSelectionScreen.ContinueButtonAction" };

    // The chapter in progress (those before complete), resumed on its progress screen.
    static GameSession InChapter(int chapter, float[] health, params int[] traversed)
    {
        // The caller owns the returned session and disposes it.
        var session = new GameSession();
        session.ToMainScreen();
        session.Restart(d =>
        {
            d.currentChapterIdentifier = chapter;
            d.previousChapterIdentifier = chapter - 1;
            // Every chapter before the given one is marked complete in full, so chapter 5 gets
            // five entries, for chapters 0 to 4.
            d.chapterProgresses = Enumerable.Range(0, chapter).Select(i => new PersistentStoryChapterProgress { chapterIdentifier = i, completedInFull = true }).ToArray();
            // Members 0, 1 and 2 form the team, with health given as ratios of full life.
            d.currentChapterTeam = new PersistentTeam { memberIdentifiers = new[] { 0, 1, 2 }, memberHealthRatios = health };
            d.currentChapterTraversedNodes = traversed;
            // Node 3 counts as collected when traversed, keyed as chapter times 10000 plus node;
            // chapter 1 gives 10003.
            d.collectedStoryRewards = traversed.Contains(3) ? new[] { chapter * 10000 + 3 } : new int[0];
            // One life capsule is on hand for the heal tests.
            d.lifeCapsules = 1;
        });
        session.Do("SplashScreen.TapButtonAction");
        session.Do(Story(chapter));
        return session;
    }

    /// <summary>
    /// Picks the node, then the member, then starts the battle before any attacks.
    /// </summary>
    static string Fight(GameSession s, int button, int member, params string[] attacks) =>
        s.Do(new[] { $"StoryCombatButton[{button}].StoryCombatButtonAction", $"TeamPanel.MemberButtonAction {member}",
            "StoryChapterProgressScreen.BattleButtonAction" }.Concat(attacks).ToArray());

    /// <summary>
    /// Member 0 wins with player one's 1000 hit, then the end popup is dismissed and the screen
    /// given a moment before the extra steps.
    /// </summary>
    static string Win(GameSession s, int button, params string[] more) =>
        Fight(s, button, 0, new[] { "UFE.Attack 1 1000", "StoryModeEndPopup.ContinueButtonAction", "wait 1" }.Concat(more).ToArray());

    const string Return = "StoryChapterProgressScreen.ReturnButtonAction";
    const string Accept = "RewardObtainedPopup.acceptButton";
    static readonly float[] Full = { 1, 1, 1 };

    [Fact]
    public void ChaptersOpenInOrderAndTheTeamPickLeadsToTheProgressScreen()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        string selection = session.Do(Story(1));
        // Story(1) picks the second chapter, which is locked, so no team pick opens.
        Assert.Contains("label: Chapter 1 | label: Chapter 2 (locked)", selection);
        Assert.DoesNotContain("TeamPickScreen", selection);
        Assert.Contains("screen TeamPickScreen", session.Do("StoryChapterSelectionScreen.ChapterButtonAction 0", "StoryChapterSelectionScreen.ContinueButtonAction"));
        Assert.Contains("screen StoryChapterSelectionScreen", session.Do("TeamPickScreen.BackButtonAction"));
        // Backing out of the team pick leaves no chapter in progress.
        Assert.Equal(-1, session.Game.PersistentData.currentChapterIdentifier);
        session.Do("StoryChapterSelectionScreen.ChapterButtonAction 0", "StoryChapterSelectionScreen.ContinueButtonAction");
        string progress = session.Do("CharacterButton[0].CharacterButtonAction", "CharacterButton[1].CharacterButtonAction", "CharacterButton[2].CharacterButtonAction", "TeamPickScreen.ContinueButtonAction");
        // Only node 1 is open at first; node 2 is locked.
        Assert.Contains("Chapter 1 | portrait Portraits/RedFox 100 % | portrait Portraits/IronBear 100 % | portrait Portraits/StormHawk 100 % | [0] node 1 vs Portraits/IronBear | [1] node 2 vs Portraits/NightWolf locked", progress);
        Assert.Contains("screen MainScreen", session.Do(Return));
    }

    [Fact]
    public void StoryFightStartsWithTheMembersHealthKeepsItTraversesAndRewards()
    {
        using var session = InChapter(1, new[] { 1, 0.7f, 1 });
        // Battle with no node picked starts nothing.
        Assert.DoesNotContain("scene UFEPreloader", session.Do("StoryChapterProgressScreen.BattleButtonAction"));
        string fight = Fight(session, 0, 1, "UFE.Attack 2 500", "UFE.Attack 1 1000");
        // Worked: a 0.7 ratio starts Iron Bear at 700 of 1000 life, and the foe's 500 hit leaves
        // 200, the 20 % seen after the fight.
        Assert.Matches("on Rooftop\nUFE: player 1 Iron Bear, life 700/1000(.|\n)*player 2 Night Wolf, life 1000/1000", fight);
        Assert.Equal(2, session.Game.FightManager.FoeEffectiveLevel);
        Assert.Contains("titleText: You win! | experienceText: +30 experience | statsText_Left: Hits / You: 1 / Foe: 1", fight);
        string back = session.Do("StoryModeEndPopup.ContinueButtonAction");
        Assert.Matches("IronBear 20 %.*node 1 vs Portraits/NightWolf traversed(.|\n)*RewardObtainedPopup: gemText: 20", back);
        // Energy dropped from 5 to 4 for the fight and the node's 20 gems arrived.
        Assert.Contains("energyText: 4 | gemsText: 20", session.Do(Accept));
        session.Do(Return);
        // Leaving and re-entering keeps both the health and the traversed node.
        Assert.Matches("IronBear 20 %.*node 1 vs Portraits/NightWolf traversed", session.Do(Story(1)));
        Assert.Equal(new[] { 30, 30 }, session.Save.unlockedCharacters.Take(2).Select(c => c.experience));
        Assert.Equal(0.2f, session.Save.currentChapterTeam.memberHealthRatios[1], 3);
        session.Do("TeamPanel.HealButtonAction 1", "HealPopup.acceptButton");
        // After healing, the next node's fight starts Iron Bear at full life.
        Assert.Contains("player 1 Iron Bear, life 1000/1000", Fight(session, 1, 1));
    }

    [Fact]
    public void LeavingAPausedStoryFightAsksAndKeepsTheHealth()
    {
        using var session = InChapter(0, Full);
        Fight(session, 0, 0, "UFE.Attack 2 300", "UFE.PauseGame true");
        // Leaving a paused fight asks first.
        Assert.Contains("title: Leave the battle?", session.Do("PauseGamePopup.ReturnToMainMenu"));
        // Red Fox shows 70 %, from the foe's 300 hit on 1000 life.
        Assert.Contains("portrait Portraits/RedFox 70 %", session.Do("YesNoPopup.CancelButtonAction"));
        session.Restart();
        session.Do("SplashScreen.TapButtonAction");
        // The 70 % is saved and survives a restart.
        Assert.Contains("portrait Portraits/RedFox 70 %", session.Do(Story(0)));
    }

    [Fact]
    public void RewardNodeIsGrantedOnceAfterTheCombatBeforeIt()
    {
        using var session = InChapter(0, Full, 1);
        Win(session, 1);
        // The first Accept closes the combat's reward and reveals the reward node's own popup.
        Assert.Contains("popup RewardObtainedPopup: gemText: 30 | healthText: 1", session.Do(Accept));
        // 40 gems is the node's 30 plus 10 from the combat; the node's life capsule makes 2.
        Assert.Contains("gemsText: 40 | lifeCapsulesText: 2", session.Do(Accept));
        session.Do(Return);
        // The reward was already collected, so re-entering grants nothing more.
        Assert.DoesNotContain("RewardObtainedPopup", session.Do(Story(0).Append("wait 1").ToArray()));
        Assert.Equal(40, session.Save.gems);
    }

    [Fact]
    public void FullChapterGivesTheFullRewardAndYesOpensTheNextChapterAtFullHealth()
    {
        using var session = InChapter(0, new[] { 1, 0.5f, 0 }, 1, 2, 3);
        Win(session, 2);
        // All three nodes traversed before the last win earns the full chapter reward.
        Assert.Contains("popup RewardObtainedPopup: energyText: 1 | gemText: 100 | plutoniumText: 1 | healthText: 1", session.Do(Accept));
        Assert.Contains("caption: Go to the next chapter?", session.Do(Accept, "wait 1"));
        // The next chapter opens with every member restored, including the one at 0.
        Assert.Contains("Chapter 2 | portrait Portraits/RedFox 100 % | portrait Portraits/IronBear 100 % | portrait Portraits/StormHawk 100 %", session.Do("YesNoPopup.AcceptButtonAction"));
        Assert.True(session.Save.chapterProgresses.Single().completedInFull);
    }

    [Fact]
    public void PartialChapterGivesThePartialRewardNoReturnsToSelectionAndItIsNotGrantedAgain()
    {
        using var session = InChapter(0, Full, 1);
        Win(session, 2);
        // Only node 1 traversed before the last win pays the smaller 50-gem reward.
        Assert.Contains("popup RewardObtainedPopup: gemText: 50 |", session.Do(Accept));
        session.Do(Accept, "wait 1");
        // Cancel goes to chapter selection, where Chapter 2 is now open.
        Assert.Contains("label: Chapter 2 | label: Chapter 3 (locked)", session.Do("YesNoPopup.CancelButtonAction"));
        session.Restart();
        session.Do("SplashScreen.TapButtonAction");
        // Chapter 1 is not resumed, so the story starts again at the team pick.
        Assert.Contains("screen TeamPickScreen", session.Do(Story(0)));
    }

    [Fact]
    public void ATeamThatCannotFightEndsTheChapterAtTheMainScreen()
    {
        using var session = InChapter(0, new[] { 1f, 0, 0 });
        // A member at 0 health cannot be selected.
        Assert.Contains("selectedMemberText: Pick a character", session.Do("TeamPanel.MemberButtonAction 1"));
        Assert.Contains("titleText: You lose! | experienceText: No experience", Fight(session, 0, 0, "UFE.Attack 2 1000"));
        // With its only living member beaten, the chapter ends and play returns to the main
        // screen.
        Assert.Contains("screen MainScreen", session.Do("StoryModeEndPopup.ContinueButtonAction", "wait 1"));
        Assert.Equal(-1, session.Save.currentChapterIdentifier);
    }

    [Fact]
    public void SixChaptersShowTheVictoryScreenThenAPrestigeStarAndAFreshStory()
    {
        using var session = InChapter(5, Full, 1);
        // Chapter index 5 is the sixth; the extra Accept and wait pass the first reward popup.
        Win(session, 2, Accept, "wait 1");
        // The level-up popup is accepted before the victory screen appears.
        Assert.Contains("screen StoryVictoryScreen", session.Do(Accept, "wait 1", "LevelUpPopup.acceptButton"));
        Assert.Contains("prestigeDisplay 1", session.Do("StoryVictoryScreen.ContinueButtonAction"));
        // Prestige wipes the chapter progress, so only Chapter 1 is open again.
        Assert.Empty(session.Save.chapterProgresses);
        Assert.Contains("label: Chapter 1 | label: Chapter 2 (locked)", session.Do("MainScreen.StoryModeButtonAction"));
    }

    [Fact]
    public void HealAndReviveUseCapsulesAndAVideoGrantsAMissingOne()
    {
        using var session = InChapter(0, new[] { 0.5f, 0, 1 });
        // A member at full health needs no heal, so no popup opens.
        Assert.DoesNotContain("popup", session.Do("TeamPanel.HealButtonAction 2"));
        session.Do("TeamPanel.HealButtonAction 0");
        // Healing Red Fox from 50 % spends the only life capsule.
        Assert.Contains("portrait Portraits/RedFox 100 %", session.Do("HealPopup.acceptButton"));
        // Member 1 is at 0 and needs a plutonium capsule to revive, and there are none.
        Assert.Contains("caption: You have no plutonium capsules", session.Do("TeamPanel.HealButtonAction 1"));
        session.Do("NoItemsPopup.GoToShopButtonAction");
        // The shop path from the popup grants the missing capsule.
        Assert.Equal(1, session.Save.plutoniumCapsules);
        session.Do("TeamPanel.HealButtonAction 1");
        Assert.Contains("portrait Portraits/IronBear 100 %", session.Do("RevivePopup.acceptButton"));
        // Both capsules are spent, one on the heal and one on the revive.
        Assert.Equal(new[] { 0, 0 }, new[] { session.Save.lifeCapsules, session.Save.plutoniumCapsules });
    }
}
