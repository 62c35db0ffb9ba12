/*
 * Versus-mode end-of-fight popup. Awake reads the local player's life (player 2's on an online
 * client) and awards experience on a win, scaled by the foe's effective level. It then fills in
 * the battle stats, hides the repeat and characters buttons online, and shows an ad to players
 * without a real purchase. The button actions either reload the fight or go to the main menu on
 * the character selection or main screen.
 */
using PriledexEntity;
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VersusModeEndPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI experienceText;

	[SerializeField]
	private TextMeshProUGUI statsText_Left;

	[SerializeField]
	private TextMeshProUGUI statsText_Right;

	[SerializeField]
	private TextMeshProUGUI statsText_ComboInfo;

	[SerializeField]
	private GameObject repeatButton;

	[SerializeField]
	private GameObject charactersButton;

	/// <summary>
	/// Set in Awake on a win; MainMenuButtonAction reads it to decide whether to offer the tutorial
	/// popup.
	/// </summary>
	private bool won;

	protected override void Awake()
	{
		base.Awake();
		float lifePoints = UFE.GetPlayer1().currentLifePoints;
		// On an online client that is not the host, player 2's life decides the result.
		if (Singleton<GameManager>.Instance.gameMode == PlayMode.Online && !Singleton<GameManager>.Instance.isNetworkHost)
		{
			lifePoints = UFE.GetPlayer2().currentLifePoints;
		}
		// More than 0.001 life counts as a win.
		if (lifePoints > 0.001f)
		{
			int foeLevel = Singleton<GameManager>.Instance.FightManager.FoeEffectiveLevel;
			// Experience tiers by foe level: below 2 gives 20, 2 or 3 gives 35, and 4 or more
			// gives 50. For example, level 3 passes only the first check and gives 35.
			int experience = 20;
			if (foeLevel >= 2)
			{
				experience = 35;
			}
			if (foeLevel >= 4)
			{
				experience = 50;
			}
			won = true;
			Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(Singleton<GameManager>.Instance.FightManager.PlayerGameCharacter.Identifier, experience);
			titleText.text = Localization.GetString("VersusMode.Title.Win");
			experienceText.text = Localization.GetStringFormatted("VersusMode.Experience.Win", experience);
		}
		else
		{
			titleText.text = Localization.GetString("VersusMode.Title.Lose");
			experienceText.text = Localization.GetStringFormatted("VersusMode.Experience.Lose");
		}
		BattleStatsManager battleStatsManager = Singleton<GameManager>.Instance.BattleStatsManager;
		if (battleStatsManager != null)
		{
			// When hosting or offline, the stats list self first and foe second.
			if (Singleton<GameManager>.Instance.gameMode != PlayMode.Online || (Singleton<GameManager>.Instance.gameMode == PlayMode.Online && Singleton<GameManager>.Instance.isNetworkHost))
			{
				BattleStats battleStats = battleStatsManager.BattleStats;
				statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.selfSuccessfulHits, battleStats.foeSuccessfulHits).UnescapeBasic();
				statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.SelfHitRatio * 100f, battleStats.FoeHitRatio * 100f).UnescapeBasic();
				statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
			}
			else
			{
				// On an online non-host, self and foe values swap places in hits and accuracy,
				// matching the player 2 swap above.
				BattleStats battleStats = battleStatsManager.BattleStats;
				statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.foeSuccessfulHits, battleStats.selfSuccessfulHits).UnescapeBasic();
				statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.FoeHitRatio * 100f, battleStats.SelfHitRatio * 100f).UnescapeBasic();
				statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
			}
		}
		ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false, true);
		if (Singleton<GameManager>.Instance.gameMode == PlayMode.Online)
		{
			repeatButton.SetActive(false);
			charactersButton.SetActive(false);
		}
		// Unlike story and survival mode, every fight ends with an ad for players without a real
		// purchase.
		if (!Singleton<GameManager>.Instance.PersistentData.realPurchaseMade)
		{
			PriledexUnit.Ads.ShowSkippableVideo();
		}
	}

	public void RetryButtonAction()
	{
		Close();
		SceneManager.LoadScene("UFEPreloader");
	}

	public void CharacterButtonAction()
	{
		Close();
		Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.CharacterSelection;
		SceneManager.LoadScene("MainMenu");
	}

	public void MainMenuButtonAction()
	{
		Close();
		Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.Main;
		SceneManager.LoadScene("MainMenu");
		if (won)
		{
			// ShowPopupOnce is keyed by "TutorialLevel"; a null result skips the text setup.
			MessageBoxPopup messageBoxPopup = Singleton<PopupManager>.Instance.ShowPopupOnce<MessageBoxPopup>("TutorialLevel");
			if (messageBoxPopup != null)
			{
				messageBoxPopup.TitleText = Localization.GetString("Popup.TutorialXP.Title");
				messageBoxPopup.CaptionText = Localization.GetString("Popup.TutorialXP.Caption");
				messageBoxPopup.ButtonText = Localization.GetString("UI.Button.OK");
			}
		}
	}
}
