/*
 * Survival-mode end-of-fight popup. Awake checks the combat-count achievement, then fills in
 * battle stats and a subtitle with the combat count and accumulated experience. It then branches:
 * if the team can continue, it shows each member's portrait and health and offers Continue;
 * otherwise it shows game over and banks the run's experience for the first three team slots.
 * Continue heals the team and requests the next fight, and only leaves for the fight scene once
 * the request succeeds.
 */
using System.Collections.Generic;
using PriledexEntity;
using Extensions.System;
using Extensions.Tuple;
using Extensions.UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SurvivalModeEndPopup : Popup
{
	[SerializeField]
	private CanvasGroup winGroup;

	[SerializeField]
	private CanvasGroup defeatGroup;

	[SerializeField]
	private List<CharacterPortrait> characterPortraits;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI subtitleText;

	[SerializeField]
	private TextMeshProUGUI statsText_Left;

	[SerializeField]
	private TextMeshProUGUI statsText_Right;

	[SerializeField]
	private TextMeshProUGUI statsText_ComboInfo;

	[SerializeField]
	private GameObject continueButton;

	protected override void Awake()
	{
		base.Awake();
		CheckAchievement();
		BattleStatsManager battleStatsManager = Singleton<GameManager>.Instance.BattleStatsManager;
		if (battleStatsManager != null)
		{
			BattleStats battleStats = battleStatsManager.BattleStats;
			statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.selfSuccessfulHits, battleStats.foeSuccessfulHits).UnescapeBasic();
			statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.SelfHitRatio * 100f, battleStats.FoeHitRatio * 100f).UnescapeBasic();
			statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
		}
		CharacterManager characterManager = Singleton<GameManager>.Instance.CharacterManager;
		SurvivalModeManager survivalModeManager = Singleton<GameManager>.Instance.SurvivalModeManager;
		// The subtitle shows the current combat number and the experience accumulated in this run.
		subtitleText.text = Localization.GetStringFormatted("SurvivalMode.Subtitle", survivalModeManager.CurrentCombat, survivalModeManager.CurrentExperiencePoints).UnescapeBasic();
		if (survivalModeManager.IsTeamAbleToContinue)
		{
			winGroup.ShowAndActivate();
			defeatGroup.HideAndDeactivate();
			// The run can go on after a lost fight, so the title still chooses between win and
			// lose.
			titleText.text = survivalModeManager.LastBattleWasVictory ? Localization.GetString("SurvivalMode.Title.Win") : Localization.GetString("SurvivalMode.Title.Lose");
			// Portrait i shows the status of team slot i: Item1 is the character identifier and
			// Item2 its health ratio.
			for (int i = 0; i < characterPortraits.Count; i++)
			{
				Tuple<int, float> characterStatus = survivalModeManager.GetCharacterStatus(i);
				characterPortraits[i].CharacterSprite = characterManager.GetCharacter(characterStatus.Item1).Portrait;
				characterPortraits[i].HealthRatio = characterStatus.Item2;
				// Health below 0.00001 counts as dead, and the portrait is crossed out.
				characterPortraits[i].CrossedOut = characterStatus.Item2 < 1E-05f;
			}
			continueButton.SetActive(true);
		}
		else
		{
			winGroup.HideAndDeactivate();
			defeatGroup.ShowAndActivate();
			titleText.text = Localization.GetString("SurvivalMode.Title.GameOver");
			// Each of the three slots gets the same CurrentExperiencePoints total; for example,
			// 150 gives 150 to every character.
			for (int i = 0; i < 3; i++)
			{
				Tuple<int, float> characterStatus = survivalModeManager.GetCharacterStatus(i);
				Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(characterStatus.Item1, survivalModeManager.CurrentExperiencePoints);
			}
			continueButton.SetActive(false);
		}
		ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false, true);
		// An ad is shown only to players with no real purchase, after an odd combat count.
		if (!Singleton<GameManager>.Instance.PersistentData.realPurchaseMade && Singleton<GameManager>.Instance.SurvivalModeManager.CurrentCombat.IsOdd())
		{
			PriledexUnit.Ads.ShowSkippableVideo();
		}
	}

	public void RetreatButtonAction()
	{
		Close();
		Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.Main;
		SceneManager.LoadScene("MainMenu");
	}

	public void ContinueButtonAction()
	{
		// Heals the team by 0.1 before asking for the next fight.
		Singleton<GameManager>.Instance.SurvivalModeManager.RecoverHealth(0.1f);
		// Both handlers are attached for each request and both are removed on either outcome, so
		// each request has exactly one pair.
		Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess += OnFightRequestSucceded;
		Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail += OnFightRequestFailed;
		Singleton<GameManager>.Instance.SurvivalModeManager.RequestFight();
	}

	private void OnFightRequestSucceded()
	{
		Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess -= OnFightRequestSucceded;
		Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail -= OnFightRequestFailed;
		Close();
		SceneManager.LoadScene("UFEPreloader");
	}

	/// <summary>
	/// On failure the popup stays open, so the run can go on once a request succeeds.
	/// </summary>
	private void OnFightRequestFailed(string message)
	{
		Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess -= OnFightRequestSucceded;
		Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail -= OnFightRequestFailed;
	}

	private void CheckAchievement()
	{
		// This fires only once: reaching combat 8 or more sets slot 3 of the achievements array,
		// and the immediate save keeps that flag from being lost.
		if (Singleton<GameManager>.Instance.SurvivalModeManager.currentCombat >= 8 && !Singleton<GameManager>.Instance.PersistentData.achievements[3])
		{
			Singleton<GameManager>.Instance.PersistentData.achievements[3] = true;
			PriledexUnit.Achievements.Current.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
			PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
		}
	}
}
