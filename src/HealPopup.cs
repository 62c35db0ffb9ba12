/*
 * Holds the character picked for healing and shows its portrait on the assigned CharacterButton.
 */
using UnityEngine;

public class HealPopup : Popup
{
    // Inspector value serialization
    [SerializeField] private CharacterButton characterImage;

    // Other variables
    private GameCharacter characterData;

    // Properties
    public GameCharacter CharacterData
    {
        get => characterData;
        set
        {
            characterData = value;
            // Without an image the value is only stored, and its Portrait is not read.
            if (characterImage != null)
                characterImage.CharacterSprite = value.Portrait;
        }
    }
}
