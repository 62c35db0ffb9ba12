using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A team member's portrait with a health bar, crossed out when knocked out.
/// </summary>
public class CharacterPortrait : MonoBehaviour
{
    [SerializeField]
    private Image portraitImage;
    [SerializeField]
    private Image healthBar;
    [SerializeField]
    private GameObject crossOutImage;

    public Sprite CharacterSprite
    {
        get { return portraitImage.sprite; }
        set { portraitImage.sprite = value; }
    }

    public float HealthRatio
    {
        get { return healthBar.fillAmount; }
        set { healthBar.fillAmount = value; }
    }

    public bool CrossedOut
    {
        get { return crossOutImage.activeSelf; }
        set { crossOutImage.SetActive(value); }
    }
}
