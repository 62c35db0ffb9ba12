/*
 * Hands out three daily reward capsules one at a time, the last made by a separate generator.
 * After each capsule popup closes, the capsules stop taking clicks and the video button appears. A
 * finished "dailyreward" video unlocks the capsules again, and closing the third capsule popup
 * closes this popup.
 */
using PriledexEntity;
using Extensions.System;
using UnityEngine;

public class DailyRewardPopup : Popup
{
    [Header("UI References")]
    [SerializeField] private CanvasGroup rewardCapsuleGroup;
    [SerializeField] private GameObject videoButton;

    // Other variables
    private RewardCapsule[] dailyRewardCapsules;
    private int receivedRewards;

    protected override void Awake()
    {
        base.Awake();

        // The matching unsubscribe in OnDestroy stops a destroyed popup from still receiving ad
        // rewards.
        PriledexUnit.Ads.OnRewardObtain += OnRewardFromVideoReceived;

        dailyRewardCapsules = new RewardCapsule[3];
        dailyRewardCapsules[0] = RewardCapsule.GenerateDailyRewardCapsule();
        dailyRewardCapsules[1] = RewardCapsule.GenerateDailyRewardCapsule();
        dailyRewardCapsules[2] = RewardCapsule.GenerateDailyRewardCapsuleLast();
    }

    private void OnDestroy()
    {
        PriledexUnit.Ads.OnRewardObtain -= OnRewardFromVideoReceived;
    }

    public void CapsuleButtonAction(int capsuleIndex)
    {
        RewardCapsulePopup popup = PopupManager.Instance.ShowPopup<RewardCapsulePopup>();
        // Capsules are taken in order through receivedRewards, so successive presses open capsules
        // 0, 1 and 2.
        popup.RewardCapsule = dailyRewardCapsules[receivedRewards];
        popup.OnPopupClose += OnCurrentRewardPopupClosed;
    }

    public void VideoButtonAction()
    {
        PriledexUnit.Ads.ShowRewardedVideo("dailyreward");
    }

    private void OnCurrentRewardPopupClosed()
    {
        receivedRewards++;

        // For example, after the first close receivedRewards is 1, so the capsules lock and the
        // video is offered; after the third close it is 3 and the popup closes.
        if (receivedRewards < 3)
        {
            rewardCapsuleGroup.blocksRaycasts = false;
            videoButton.SetActive(true);
        }
        else
        {
            Close();
        }
    }

    private void OnRewardFromVideoReceived(string rewardIdentifier)
    {
        if (rewardIdentifier.EqualsIgnoreCase("dailyreward"))
        {
            rewardCapsuleGroup.blocksRaycasts = true;
            videoButton.SetActive(false);
        }
    }
}
