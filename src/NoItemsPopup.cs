/*
 * Covers a missing item: its button plays a rewarded video under RewardId. A "heal" reward then
 * adds one life capsule and a "revive" reward adds one plutonium capsule, each saved before the
 * popup closes.
 */
using TMPro;
using UnityEngine;
using PriledexEntity;
using Extensions.System;

public class NoItemsPopup : Popup
{
    // Inspector value serialization
    [SerializeField] private TextMeshProUGUI caption;

    // Other variables
    private string rewardId;

    // Properties
    public string CaptionText { get => caption.text; set => caption.text = value; }
    public string RewardId { get => rewardId; set => rewardId = value; }

    // Events
    public event System.Action OnGoToShopPress = delegate { };

    protected override void Awake()
    {
        base.Awake();
        PriledexUnit.Ads.OnRewardObtain += AdsManager_OnRewardFromVideoReceive;
    }

    private void OnDestroy()
    {
        // The null check lets OnDestroy run after the ads unit is gone without throwing.
        if (PriledexUnit.Ads != null)
        {
            PriledexUnit.Ads.OnRewardObtain -= AdsManager_OnRewardFromVideoReceive;
        }
    }

    private void AdsManager_OnRewardFromVideoReceive(string rewardIdentifier)
    {
        // Any other id, including rewards meant for other popups, is ignored here.
        if (rewardIdentifier.EqualsIgnoreCase("heal"))
        {
            GameManager.Instance.PersistentData.lifeCapsules++;
            PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
            Close();
        }
        else if (rewardIdentifier.EqualsIgnoreCase("revive"))
        {
            GameManager.Instance.PersistentData.plutoniumCapsules++;
            PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
            Close();
        }
    }

    public void GoToShopButtonAction()
    {
        // RewardId must be set before the press, since it is the id the reward callback later
        // compares against "heal" or "revive".
        PriledexUnit.Ads.ShowRewardedVideo(rewardId);
    }
}
