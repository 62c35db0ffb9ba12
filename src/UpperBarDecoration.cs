using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The bar over the menu screens: energy, gems and capsules, with the settings and shop buttons.
/// </summary>
public class UpperBarDecoration : BaseDecoration
{
    [SerializeField]
    private TextMeshProUGUI energyText;
    [SerializeField]
    private TextMeshProUGUI gemsText;
    [SerializeField]
    private TextMeshProUGUI lifeCapsulesText;
    [SerializeField]
    private TextMeshProUGUI plutoniumCapsulesText;

    public event Action OnSettingsButtonPressed = () => { };
    public event Action OnShopButtonPressed = () => { };

    protected override void Awake()
    {
        base.Awake();
        UpdateUI();
    }

    /// <summary>
    /// Hidden on the splash screen, which is the first screen.
    /// </summary>
    public override bool VisibleInScreen(int screenIndex)
    {
        return screenIndex > 0;
    }

    public void UpdateUI()
    {
        PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
        energyText.text = persistentData.currentEnergy.ToString();
        gemsText.text = persistentData.gems.ToString();
        lifeCapsulesText.text = persistentData.lifeCapsules.ToString();
        plutoniumCapsulesText.text = persistentData.plutoniumCapsules.ToString();
    }

    public void SettingsButtonAction()
    {
        OnSettingsButtonPressed();
    }

    public void ShopButtonAction()
    {
        OnShopButtonPressed();
    }
}
