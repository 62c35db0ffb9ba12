/*
 * Shows a character's portrait, level text and level badge through properties that pass straight
 * to the serialized widgets.
 */
using TMPro;
using UnityEngine;

public class LevelUpPopup : Popup
{
    // Inspector value serialization
    [SerializeField] private CharacterButton characterButton;
    [SerializeField] private TextMeshProUGUI levelText;

    // Properties
    public Sprite CharacterPortrait
    {
        get => characterButton.CharacterSprite;
        set => characterButton.CharacterSprite = value;
    }

    public string LevelText
    {
        get => levelText.text;
        set => levelText.text = value;
    }

    public int LevelDisplay
    {
        // Write-only: the level goes to the character button and is not kept.
        set => characterButton.SetLevel(value);
    }
}
