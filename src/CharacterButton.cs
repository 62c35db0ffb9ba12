/*
 * Shows a character's sprite, tint and level on its image and text, and on a tap raises the static
 * OnPointerUp with its linked character unless it is marked unresponsive.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character's portrait and level; pressing it reports its character through the static event.
/// </summary>
public class CharacterButton : MonoBehaviour
{
    /// <summary>
    /// The empty starting handler lets the event be raised with no subscribers.
    /// </summary>
    public static event Action<GameCharacter> OnPointerUp = (GameCharacter a) => { };

    [SerializeField]
    private Image characterImage;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private bool isResponsive = true;

    public GameCharacter LinkedCharacter { get; set; }

    public bool IsResponsive
    {
        get { return isResponsive; }
        set { isResponsive = value; }
    }

    public Sprite CharacterSprite
    {
        get { return characterImage.sprite; }
        set { characterImage.sprite = value; }
    }

    public Color CharacterColor
    {
        get { return characterImage.color; }
        set { characterImage.color = value; }
    }

    public void SetLevel(int level)
    {
        levelText.text = level.ToString();
    }

    public void CharacterButtonAction()
    {
        // Scenes sets displays to unresponsive, so their taps report nothing.
        if (isResponsive)
        {
            OnPointerUp(LinkedCharacter);
        }
    }
}
