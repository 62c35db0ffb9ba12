using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapter being played, its team, and the fight against the selected combat node.
/// </summary>
public class StoryModeManager : MonoBehaviour
{
    [SerializeField]
    private List<StoryChapter> chapters;

    public event Action OnFightRequestSuccess = () => { };
    public event Action<string> OnFightRequestFail = (string a) => { };

    public IList<StoryChapter> Chapters
    {
        get { return chapters; }
    }

    public StoryChapter CurrentChapter { get; private set; }

    public GameTeam PlayerTeam { get; } = new GameTeam();

    /// <summary>
    /// The combat node chosen on the progress screen; it stays set through its fight.
    /// </summary>
    public StoryCombatNode CurrentCombatNode { get; set; }

    public int PerCombatExperience
    {
        get { return CurrentChapter.perCombatExperience; }
    }

    /// <summary>
    /// The combats fought in the current chapter.
    /// </summary>
    public int CombatIndex { get; private set; }

    public void InitializeStoryChapter(StoryChapter storyChapter)
    {
        CurrentChapter = storyChapter;
        CurrentCombatNode = null;
        CombatIndex = 0;
    }

    public void InitializeStoryChapter(int chapterIdentifier)
    {
        InitializeStoryChapter(chapters.Find(c => c.Identifier == chapterIdentifier));
    }

    public void InitializeTeamFromSaveData(PersistentTeam team)
    {
        PlayerTeam.InitializeMembers(team.memberIdentifiers, team.memberHealthRatios);
    }

    /// <summary>
    /// The selected member fights the node's enemy at the node's level on the chapter's stage.
    /// </summary>
    public void RequestFight()
    {
        FightManager fightManager = Singleton<GameManager>.Instance.FightManager;
        fightManager.SetFoeCustomLevel(CurrentCombatNode.EnemyLevel);
        fightManager.RequestFight(PlayerTeam.SelectedMember.CharacterIdentifier, CurrentCombatNode.EnemyIdentifier,
            CurrentChapter.StageIdentifier, () =>
            {
                CombatIndex++;
                OnFightRequestSuccess();
            }, message => OnFightRequestFail(message));
    }
}
