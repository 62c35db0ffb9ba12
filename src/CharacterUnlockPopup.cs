/*
 * Shows a character for unlocking and, on accept, spends the cost in gems, unlocks the character
 * at level 1, saves the persistent data and refreshes the upper bar.
 */
using PriledexEntity;
using TMPro;
using UnityEngine;

/// <summary>
/// Unlocks a character at level 1 for gems; the accept button works only with enough gems.
/// </summary>
public class CharacterUnlockPopup : Popup
{
    [SerializeField]
    private CharacterButton characterButton;
    [SerializeField]
    private TextMeshProUGUI caption;

    private readonly int unlockCost = 1000;
    private int characterIdentifier;

    public int CharacterIdentifier
    {
        get { return characterIdentifier; }
        set
        {
            characterIdentifier = value;
            GameCharacter character = GameManager.Instance.CharacterManager.GetCharacter(value);
            characterButton.CharacterSprite = character.Portrait;
            // The caption gets the character's name and the cost of 1000.
            caption.text = Localization.GetStringFormatted("Popup.CharacterUnlock.Caption", (object)character.Name, unlockCost);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Checked once when the popup wakes, so gems gained while it is open do not turn the
        // button on.
        acceptButton.interactable = GameManager.Instance.PersistentData.gems >= unlockCost;
    }

    protected override void AcceptingAction()
    {
        GameManager.Instance.PersistentData.gems -= unlockCost;
        GameManager.Instance.PersistentData.UnlockCharacter(characterIdentifier, 1);
        PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
        ScreenManager.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }
}
