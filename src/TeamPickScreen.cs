/*
 * Each time the screen is shown, it rebuilds one button per unlocked character, ordered by
 * identifier, and empties the team. Presses arrive through the static CharacterButton.OnPointerUp
 * event and add or remove characters in team, which keeps them in press order, up to three.
 * Continue sends the picked identifiers only when the team is full, and Back raises its own event.
 */
using System;
using System.Collections.Generic;
using Extensions.UnityEngine;
using TMPro;
using UnityEngine;

/// <summary>
/// Screen for choosing a team of three unlocked characters; pressing a chosen one leaves it out
/// again, and Continue reports the team only when it is full.
/// </summary>
public class TeamPickScreen : BaseScreen
{
    private readonly int teamSize = 3;

    [SerializeField]
    private CharacterButton characterSelectionButtonPrefab;
    [SerializeField]
    private Transform characterSelectionButtonHolder;
    [SerializeField]
    private TextMeshProUGUI selectedTeamText;

    private readonly List<GameCharacter> team = new List<GameCharacter>();

    public event Action OnBackButtonPress = () => { };
    public event Action<IEnumerable<int>> OnContinueButtonPress = (IEnumerable<int> a) => { };

    protected override void Awake()
    {
        base.Awake();
        // The event is static, so it outlives this screen; the matching removal in OnDestroy stops
        // a destroyed screen from still being called.
        CharacterButton.OnPointerUp += OnCharacterButtonPressed;
    }

    private void OnDestroy()
    {
        CharacterButton.OnPointerUp -= OnCharacterButtonPressed;
    }

    public override void OnShow()
    {
        base.OnShow();
        // Picks from an earlier visit are dropped, so every visit starts with an empty team and
        // the prompt text.
        team.Clear();
        ShowTeam();
        characterSelectionButtonHolder.DestroyChildren();
        foreach (GameCharacter character in Singleton<GameManager>.Instance.CharacterManager.GetAllCharacters())
        {
            if (!Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier))
            {
                continue;
            }
            CharacterButton characterButton = Instantiate(characterSelectionButtonPrefab);
            characterButton.LinkedCharacter = character;
            characterButton.SetLevel(character.Level);
            characterButton.CharacterSprite = character.Portrait;
            // Passing false keeps the prefab's local layout under the holder instead of its world
            // position.
            characterButton.transform.SetParent(characterSelectionButtonHolder, false);
        }
        // Subtracting identifiers sorts buttons in ascending Identifier order, e.g. 2 before 5
        // because 2 - 5 is negative.
        characterSelectionButtonHolder.SortChildren<CharacterButton>((b1, b2) => b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier);
    }

    private void OnCharacterButtonPressed(GameCharacter character)
    {
        // Presses meant for other screens are ignored.
        if (!Shown)
        {
            return;
        }
        // A character already in the team is removed and not added back; a new one is added only
        // below three, so a fourth pick is ignored.
        if (!team.Remove(character) && team.Count < teamSize)
        {
            team.Add(character);
        }
        ShowTeam();
    }

    private void ShowTeam()
    {
        selectedTeamText.text = team.Count == 0
            ? Localization.GetString("MainMenu.Label.PickATeam")
            : string.Join(", ", team.ConvertAll(c => c.Name));
    }

    public void ContinueButtonAction()
    {
        if (team.Count == teamSize)
        {
            // ConvertAll makes a new list, so listeners get the identifiers in pick order, not the
            // live team list.
            OnContinueButtonPress(team.ConvertAll(c => c.Identifier));
        }
    }

    public void BackButtonAction()
    {
        OnBackButtonPress();
    }
}
