/*
 * Shows the current story chapter's map, with one combat button per combat node, together with the
 * team, and turns story state into rewards. UpdateFromStoryModeManager queues rewards for a won
 * combat, for reachable reward nodes not yet collected and for chapter completion, then rebuilds
 * the map and the team. While the object is active it starts playing that queue; otherwise OnShow
 * plays it later. Rewards appear one popup at a time, and afterwards the chapter-end event fires
 * if the chapter was completed or the team can no longer fight. Combat-button and team-panel
 * events set the chosen node and member and drive healing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PriledexEntity;
using Extensions.UnityEngine;
using TMPro;
using UnityEngine;

/// <summary>
/// The map of the chapter being played, with a button on each combat node, and the team. It grants
/// the chapter's rewards as nodes are traversed and tells when the chapter ends.
/// </summary>
public class StoryChapterProgressScreen : BaseScreen
{
    [SerializeField]
    private Transform chapterMapHolder;
    [SerializeField]
    private StoryCombatButton combatButtonPrefab;
    [SerializeField]
    private TeamPanel teamPanel;
    [SerializeField]
    private TextMeshProUGUI chapterTitleText;

    /// <summary>
    /// The buttons of the map currently shown; they are rebuilt with the map and used to move the
    /// selection highlight.
    /// </summary>
    private readonly List<StoryCombatButton> combatButtons = new List<StoryCombatButton>();
    /// <summary>
    /// Rewards waiting for a popup. Updates fill the queue and the coroutine drains it, so rewards
    /// from an update made while the screen was hidden wait for the next show.
    /// </summary>
    private readonly Queue<RewardSet> pendingRewards = new Queue<RewardSet>();
    /// <summary>
    /// Set when the chapter is completed or the team cannot fight, and cleared just before the end
    /// event is raised.
    /// </summary>
    private bool chapterEnded;

    public event Action OnReturnButtonPress = () => { };
    public event Action OnBattleButtonPress = () => { };
    public event Action OnCurrentStoryChapterEnd = () => { };

    private static StoryModeManager StoryModeManager
    {
        get { return Singleton<GameManager>.Instance.StoryModeManager; }
    }

    protected override void Awake()
    {
        base.Awake();
        // This event is static, so every combat button reports here with its node identifier;
        // OnDestroy removes the subscription.
        StoryCombatButton.OnPress += StoryCombatButton_OnPressed;
        teamPanel.OnMemberSelect += TeamPanel_OnMemberSelected;
        teamPanel.OnMemberHealRequest += TeamPanel_OnMemberHealRequested;
    }

    private void OnDestroy()
    {
        StoryCombatButton.OnPress -= StoryCombatButton_OnPressed;
    }

    public override void OnShow()
    {
        base.OnShow();
        // Plays rewards queued by an update that happened while the object was inactive.
        if (pendingRewards.Count > 0 || chapterEnded)
        {
            StartCoroutine(StartShowingPendingRewards());
        }
    }

    /// <summary>
    /// Rebuilds the map and the team from the story mode manager. A combat just won grants the
    /// per-combat reward, a reward node reached grants its reward once, and a traversed final node
    /// completes the chapter.
    /// </summary>
    public void UpdateFromStoryModeManager()
    {
        StoryChapter chapter = StoryModeManager.CurrentChapter;
        PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
        chapterTitleText.text = Localization.GetStringFormatted("StoryMode.Label.Chapter", chapter.Identifier + 1);

        StoryCombatNode wonCombatNode = StoryModeManager.CurrentCombatNode;
        // A current combat node that is already in the traversed list counts as a win and earns
        // the chapter's per-combat reward.
        if (wonCombatNode != null && persistentData.currentChapterTraversedNodes.Contains(wonCombatNode.Identifier))
        {
            pendingRewards.Enqueue(chapter.perCombatReward);
        }
        foreach (StoryNode node in chapter.storyNodes)
        {
            StoryRewardNode rewardNode = node as StoryRewardNode;
            if (rewardNode == null || !IsReachable(node))
            {
                continue;
            }
            // A reward node is marked traversed as soon as it is reachable.
            persistentData.AddTraversedStoryNode(node.Identifier);
            // Story node identifiers stay below 10000, so this key tells the chapters apart.
            int rewardKey = chapter.Identifier * 10000 + node.Identifier;
            // For example, node 7 of chapter 2 gives key 20007. A key that is already stored means
            // the reward was granted before, so it is not queued again.
            if (!persistentData.collectedStoryRewards.Contains(rewardKey))
            {
                persistentData.collectedStoryRewards = persistentData.collectedStoryRewards.Append(rewardKey).ToArray();
                pendingRewards.Enqueue(rewardNode.RewardSet);
            }
        }
        StoryCombatNode finalNode = chapter.StoryCombatNodes.FirstOrDefault(n => n.IsFinal);
        // Traversing the final combat node completes the chapter; if the chapter has no final
        // node, only a beaten team ends it.
        if (finalNode != null && IsTraversed(finalNode))
        {
            CompleteChapter(chapter, persistentData);
        }
        else if (!StoryModeManager.PlayerTeam.IsAbleToFight)
        {
            // A team with no living member ends the chapter without any final reward.
            chapterEnded = true;
        }

        BuildChapterMap(chapter);
        teamPanel.ShowTeam(StoryModeManager.PlayerTeam);
        // Coroutines cannot run on an inactive object, so in that case the queue waits for OnShow.
        if (gameObject.activeInHierarchy && (pendingRewards.Count > 0 || chapterEnded))
        {
            StartCoroutine(StartShowingPendingRewards());
        }
    }

    public void ResetSelectionStatus()
    {
        // Clearing both makes BattleButtonAction do nothing until a node and a member are chosen
        // again.
        StoryModeManager.CurrentCombatNode = null;
        StoryModeManager.PlayerTeam.SelectedMember = null;
        teamPanel.ShowTeam(StoryModeManager.PlayerTeam);
    }

    public void ReturnButtonAction()
    {
        OnReturnButtonPress();
    }

    /// <summary>
    /// A fight needs a combat node and a living member selected.
    /// </summary>
    public void BattleButtonAction()
    {
        if (StoryModeManager.CurrentCombatNode != null && StoryModeManager.PlayerTeam.SelectedMember != null)
        {
            OnBattleButtonPress();
        }
    }

    private void CompleteChapter(StoryChapter chapter, PersistentData persistentData)
    {
        // Full completion means that every node of the chapter, combat or reward, is in the
        // traversed list.
        bool completedInFull = chapter.storyNodes.All(IsTraversed);
        PersistentStoryChapterProgress progress = Array.Find(persistentData.chapterProgresses, p => p.chapterIdentifier == chapter.Identifier);
        if (progress == null)
        {
            progress = new PersistentStoryChapterProgress { chapterIdentifier = chapter.Identifier };
            persistentData.chapterProgresses = persistentData.chapterProgresses.Append(progress).ToArray();
        }
        // The OR keeps an earlier full completion when a later run is only partial.
        progress.completedInFull |= completedInFull;
        // For example, completing chapter 1 when the stored value is 3 leaves it at 3.
        persistentData.previousChapterIdentifier = Mathf.Max(persistentData.previousChapterIdentifier, chapter.Identifier);
        pendingRewards.Enqueue(completedInFull ? chapter.fullFinalReward : chapter.partialFinalReward);
        chapterEnded = true;
    }

    private void BuildChapterMap(StoryChapter chapter)
    {
        chapterMapHolder.DestroyChildren();
        combatButtons.Clear();
        // The chapter prefab itself is instantiated as the map, and the buttons attach to the
        // copy's node transforms.
        StoryChapter chapterMap = Instantiate(chapter, chapterMapHolder);
        foreach (StoryCombatNode node in chapterMap.StoryCombatNodes)
        {
            StoryCombatButton combatButton = Instantiate(combatButtonPrefab);
            // Passing false places the button at the node's local origin, so it sits on the node.
            combatButton.transform.SetParent(node.transform, false);
            combatButton.Identifier = node.Identifier;
            combatButton.Portrait = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(node.EnemyIdentifier).Portrait;
            combatButton.Interactable = IsReachable(node);
            combatButton.CrossedOut = IsTraversed(node);
            combatButtons.Add(combatButton);
        }
    }

    private static bool IsTraversed(StoryNode node)
    {
        return Singleton<GameManager>.Instance.PersistentData.currentChapterTraversedNodes.Contains(node.Identifier);
    }

    /// <summary>
    /// A node can be reached when it has no previous node or one of them is traversed.
    /// </summary>
    private static bool IsReachable(StoryNode node)
    {
        // For example, a node that follows nodes 3 and 4 opens once either of them is traversed.
        return node.PreviousNodes.Count == 0 || node.PreviousNodes.Any(IsTraversed);
    }

    /// <summary>
    /// One reward popup at a time, from the next frame on; the chapter end is told once the last
    /// one closes.
    /// </summary>
    private IEnumerator StartShowingPendingRewards()
    {
        yield return null;
        while (pendingRewards.Count > 0)
        {
            RewardObtainedPopup popup = Singleton<PopupManager>.Instance.ShowPopup<RewardObtainedPopup>();
            popup.ShowRewardSet(pendingRewards.Dequeue());
            // Destroyed Unity objects compare equal to null, so this loop waits until the popup is
            // gone.
            while (popup != null)
            {
                yield return null;
            }
        }
        if (chapterEnded)
        {
            // The flag is cleared before the event is raised, so each end is reported once.
            chapterEnded = false;
            OnCurrentStoryChapterEnd();
        }
    }

    private void StoryCombatButton_OnPressed(int nodeIdentifier)
    {
        // The result is null when the pressed node is not a combat node.
        StoryModeManager.CurrentCombatNode = StoryModeManager.CurrentChapter.GetNode(nodeIdentifier) as StoryCombatNode;
        foreach (StoryCombatButton combatButton in combatButtons)
        {
            // Crossed-out buttons keep their state; every other button is selected only when it is
            // the pressed one.
            if (!combatButton.CrossedOut)
            {
                combatButton.Selected = combatButton.Identifier == nodeIdentifier;
            }
        }
    }

    private void TeamPanel_OnMemberSelected(int memberIndex)
    {
        GameTeamMember member = StoryModeManager.PlayerTeam.ElementAt(memberIndex);
        // Dead members are ignored, so the previous selection stays.
        if (!member.IsDead)
        {
            StoryModeManager.PlayerTeam.SelectedMember = member;
            teamPanel.ShowTeam(StoryModeManager.PlayerTeam);
        }
    }

    /// <summary>
    /// A hurt member is healed with a life capsule and a knocked-out one revived with a plutonium
    /// capsule; without the capsule a video can grant one.
    /// </summary>
    private void TeamPanel_OnMemberHealRequested(int memberIndex)
    {
        GameTeamMember member = StoryModeManager.PlayerTeam.ElementAt(memberIndex);
        PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
        GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(member.CharacterIdentifier);
        if (member.HealthRatio >= 1f)
        {
            return;
        }
        // A dead member needs a plutonium capsule and a hurt one needs a life capsule. When the
        // player has none, the no-items popup is given the reward id "revive" or "heal".
        if ((member.IsDead ? persistentData.plutoniumCapsules : persistentData.lifeCapsules) <= 0)
        {
            NoItemsPopup noItemsPopup = Singleton<PopupManager>.Instance.ShowPopup<NoItemsPopup>();
            noItemsPopup.RewardId = member.IsDead ? "revive" : "heal";
            noItemsPopup.CaptionText = Localization.GetString(member.IsDead ? "Popup.NoItems.Revive" : "Popup.NoItems.Heal");
        }
        else if (member.IsDead)
        {
            RevivePopup revivePopup = Singleton<PopupManager>.Instance.ShowPopup<RevivePopup>();
            revivePopup.CharacterData = character;
            // The capsule is spent only if the popup is accepted.
            revivePopup.OnPopupAccept += () => RestoreHealth(member);
        }
        else
        {
            HealPopup healPopup = Singleton<PopupManager>.Instance.ShowPopup<HealPopup>();
            healPopup.CharacterData = character;
            healPopup.OnPopupAccept += () => RestoreHealth(member);
        }
    }

    private void RestoreHealth(GameTeamMember member)
    {
        PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
        // IsDead is read before the health is restored, so the matching capsule is spent.
        if (member.IsDead)
        {
            persistentData.plutoniumCapsules--;
        }
        else
        {
            persistentData.lifeCapsules--;
        }
        member.HealthRatio = 1f;
        // The team's new health is copied into the save before the whole save is written and the
        // upper bar and team panel are redrawn.
        persistentData.currentChapterTeam = StoryModeManager.PlayerTeam.ConvertToPersistentData();
        PriledexUnit.Storage.Current.Save(persistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        teamPanel.ShowTeam(StoryModeManager.PlayerTeam);
    }
}
