/*
 * Fills the portraits with a GameTeam's members in the team's enumeration order, showing each
 * member's portrait and health ratio and crossing it out when dead. It then shows the selected
 * member's name, or a prompt when none is selected. Member and heal buttons only forward the
 * pressed index through events, and listeners do the selecting and healing.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The story team's portraits with their health; a member can be selected or healed from here.
/// </summary>
public class TeamPanel : MonoBehaviour
{
    [SerializeField]
    private List<CharacterPortrait> memberPortraits;
    [SerializeField]
    private TextMeshProUGUI selectedMemberText;

    public event Action<int> OnMemberSelect = (int a) => { };
    public event Action<int> OnMemberHealRequest = (int a) => { };

    public void ShowTeam(GameTeam team)
    {
        int index = 0;
        foreach (GameTeamMember member in team)
        {
            // The team must not have more members than memberPortraits, or this indexing fails;
            // portraits past the team's size keep whatever they showed before.
            CharacterPortrait portrait = memberPortraits[index++];
            portrait.CharacterSprite = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(member.CharacterIdentifier).Portrait;
            portrait.HealthRatio = member.HealthRatio;
            portrait.CrossedOut = member.IsDead;
        }
        selectedMemberText.text = team.SelectedMember != null
            ? Singleton<GameManager>.Instance.CharacterManager.GetCharacter(team.SelectedMember.CharacterIdentifier).Name
            : Localization.GetString("MainMenu.Label.PickACharacter");
    }

    public void MemberButtonAction(int memberIndex)
    {
        OnMemberSelect(memberIndex);
    }

    public void HealButtonAction(int memberIndex)
    {
        OnMemberHealRequest(memberIndex);
    }
}
