/*
 * Holds the character to revive and shows its portrait and level on the CharacterButton when one
 * is assigned.
 */
using UnityEngine;

public class RevivePopup : Popup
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
            // Without an image the character is only stored, and none of its fields are read.
            if (characterImage != null)
            {
                characterImage.CharacterSprite = value.Portrait;
                characterImage.SetLevel(value.Level);
            }

        }
    }
}
