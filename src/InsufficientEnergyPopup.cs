/*
 * Offers a rewarded video whose "energyFromPopup" reward recharges 2 energy, saves the persistent
 * data and closes the popup. In training mode inside the "UFETrainingRoom" scene, the popup
 * destroys itself during Awake.
 */
using PriledexEntity;
using Extensions.System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InsufficientEnergyPopup : Popup
{
    protected override void Awake()
    {
        base.Awake();
        // Subscribing before the possible Destroy keeps it paired with the unsubscribe in
        // OnDestroy.
        PriledexUnit.Ads.OnRewardObtain += OnRewardFromVideoReceived;

        // If we're playing in training mode...
        if (GameManager.Instance.gameMode == PlayMode.Training)
        {
            // We destroy this popup, because training mode doesn't consume energy
            if (SceneManager.GetActiveScene().name == "UFETrainingRoom")
                Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        PriledexUnit.Ads.OnRewardObtain -= OnRewardFromVideoReceived;
    }

    public void VideoButtonAction()
    {
        PriledexUnit.Ads.ShowRewardedVideo("energyFromPopup");
    }

    private void OnRewardFromVideoReceived(string rewardIdentifier)
    {
        // Other reward ids are ignored, so videos started for other rewards give no energy here.
        if (rewardIdentifier.EqualsIgnoreCase("energyFromPopup"))
        {
            GameManager.Instance.PersistentData.RechargeEnergy(2);
            PriledexUnit.Storage.Current.Save(GameManager.Instance.PersistentData);
            Close();
        }
    }
}
