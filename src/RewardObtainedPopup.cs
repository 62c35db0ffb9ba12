/*
 * Displays a set of rewards and grants them only when the popup closes. ShowRewardSet shows each
 * resource row whose count is above zero and stores the counts. ClosingAction, which runs on every
 * Close, adds them to the persistent data, refreshes the upper bar and saves.
 */
using PriledexEntity;
using TMPro;
using UnityEngine;

public class RewardObtainedPopup : Popup
{
    // Inspector value serialization
    [SerializeField] private GameObject energyGroup;
    [SerializeField] private GameObject gemGroup;
    [SerializeField] private GameObject plutoniumGroup;
    [SerializeField] private GameObject healthGroup;
    [SerializeField] private TextMeshProUGUI energyText;
    [SerializeField] private TextMeshProUGUI gemText;
    [SerializeField] private TextMeshProUGUI plutoniumText;
    [SerializeField] private TextMeshProUGUI healthText;

    private int energyAmount;
    private int gemAmount;
    private int puAmount;
    private int healthAmount;

    /// <summary>
    /// For example, GemCount 50 with all other counts 0 shows only the gem row, reading "50", and
    /// adds 50 gems on close.
    /// </summary>
    public void ShowRewardSet(RewardSet rewardSet)
    {
        // We set all the reward groups active or inactive
        energyGroup.SetActive(rewardSet.EnergyCount > 0);
        // Text is written even for hidden groups; only visibility depends on the count.
        energyText.text = string.Format("{0}", rewardSet.EnergyCount);
        gemGroup.SetActive(rewardSet.GemCount > 0);
        gemText.text = string.Format("{0}", rewardSet.GemCount);
        plutoniumGroup.SetActive(rewardSet.PlutoniumCapsuleCount > 0);
        plutoniumText.text = string.Format("{0}", rewardSet.PlutoniumCapsuleCount);
        healthGroup.SetActive(rewardSet.LifeCapsuleCount > 0);
        healthText.text = string.Format("{0}", rewardSet.LifeCapsuleCount);

        // We update the amount values
        energyAmount = rewardSet.EnergyCount;
        // The amounts start at zero, so closing before ShowRewardSet grants nothing.
        gemAmount = rewardSet.GemCount;
        puAmount = rewardSet.PlutoniumCapsuleCount;
        healthAmount = rewardSet.LifeCapsuleCount;
    }

    protected override void ClosingAction()
    {
        base.ClosingAction();

        // Actually gives the player the rewards obtained
        if(energyAmount > 0)
        {
            // Energy goes through RechargeEnergy only when positive; the other counts are added
            // even when zero, which leaves them unchanged.
            GameManager.Instance.PersistentData.RechargeEnergy(energyAmount);
        }
        GameManager.Instance.PersistentData.gems += gemAmount;
        GameManager.Instance.PersistentData.plutoniumCapsules += puAmount;
        GameManager.Instance.PersistentData.lifeCapsules += healthAmount;
        ScreenManager.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
    }
}
