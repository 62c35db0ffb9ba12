/*
 * Popup offering two ways to cut training time: a full skip paid with 500 gems, or a rewarded
 * video that cuts it by 30. The video reward arrives through the Ads OnRewardObtain event, which
 * is subscribed in Awake and removed in OnDestroy.
 */
using PriledexEntity;
using Extensions.System;
using UnityEngine;
using UnityEngine.UI;

public class TrainingSkipPopup : Popup
{
	[SerializeField]
	private Button skipFullButton;

	private readonly int trainingSkipCost = 500;

	protected override void Awake()
	{
		base.Awake();
		// The gem balance is checked once here; 500 gems or more enables the full skip.
		skipFullButton.interactable = Singleton<GameManager>.Instance.PersistentData.gems >= trainingSkipCost;
		PriledexUnit.Ads.OnRewardObtain += OnRewardFromVideoReceived;
	}

	private void OnDestroy()
	{
		if (PriledexUnit.Ads != null)
		{
			PriledexUnit.Ads.OnRewardObtain -= OnRewardFromVideoReceived;
		}
	}

	public void SkipPartialButtonAction()
	{
		PriledexUnit.Ads.ShowRewardedVideo("training");
	}

	public void SkipFullRequestAction()
	{
		Singleton<GameManager>.Instance.PersistentData.gems -= trainingSkipCost;
		Singleton<GameManager>.Instance.PersistentData.DecreaseTrainingTime(PersistentData.trainingMinutes);
		PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
		Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
		Close();
	}

	private void OnRewardFromVideoReceived(string rewardIdentifier)
	{
		// Only the "training" reward counts; any other identifier is ignored.
		if (rewardIdentifier.EqualsIgnoreCase("training"))
		{
			Singleton<GameManager>.Instance.PersistentData.DecreaseTrainingTime(30f);
			Close();
		}
	}
}
