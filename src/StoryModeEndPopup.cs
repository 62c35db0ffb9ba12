/*
 * Story-mode end-of-fight popup that does all its work in Awake. It decides win or loss from
 * player 1's remaining life, awards experience, stores the fighter's health and the team snapshot
 * in persistent data, and marks the combat node traversed on a win. It then fills in battle stats
 * and may show an ad. ContinueButtonAction returns to the main menu's story progress screen.
 */
using PriledexEntity;
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryModeEndPopup : Popup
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

	protected override void Awake()
	{
		base.Awake();
		// Any life above zero counts as a win.
		bool won = UFE.config.player1Character.currentLifePoints > 0f;
		titleText.text = won ? Localization.GetString("VersusMode.Title.Win") : Localization.GetString("VersusMode.Title.Lose");
		experienceText.text = won ? Localization.GetStringFormatted("VersusMode.Experience.Win", Singleton<GameManager>.Instance.StoryModeManager.PerCombatExperience) : Localization.GetStringFormatted("VersusMode.Experience.Lose");
		// The fighter gets the per-combat experience on a win and 0 on a loss.
		Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(Singleton<GameManager>.Instance.FightManager.PlayerGameCharacter.Identifier, won ? Singleton<GameManager>.Instance.StoryModeManager.PerCombatExperience : 0);
		if (won)
		{
			// On a win each other living team member gets the per-combat experience; the fighter got
			// it above and dead members get 0.
			foreach (GameTeamMember member in Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam)
			{
				int xp = (!member.IsDead && member.CharacterIdentifier != Singleton<GameManager>.Instance.FightManager.PlayerGameCharacter.Identifier) ? Singleton<GameManager>.Instance.StoryModeManager.PerCombatExperience : 0;
				Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(member.CharacterIdentifier, xp);
			}
		}
		// This is the fraction of life left: for example, 30 of 120 points gives 0.25, which is
		// stored on the selected member before the team is saved.
		float healthRatio = UFE.config.player1Character.currentLifePoints / UFE.config.player1Character.lifePoints;
		Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.SelectedMember.HealthRatio = healthRatio;
		// This runs after the health ratio is set so the saved team includes it.
		Singleton<GameManager>.Instance.PersistentData.currentChapterTeam = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();
		if (won)
		{
			int identifier = Singleton<GameManager>.Instance.StoryModeManager.CurrentCombatNode.Identifier;
			Singleton<GameManager>.Instance.PersistentData.AddTraversedStoryNode(identifier);
		}
		BattleStatsManager battleStatsManager = Singleton<GameManager>.Instance.BattleStatsManager;
		// Without a stats manager, the stats texts are left unchanged.
		if (battleStatsManager != null)
		{
			BattleStats battleStats = battleStatsManager.BattleStats;
			statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.selfSuccessfulHits, battleStats.foeSuccessfulHits).UnescapeBasic();
			statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.SelfHitRatio * 100f, battleStats.FoeHitRatio * 100f).UnescapeBasic();
			statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
		}
		ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false, true);
		// Players who made no real purchase see a skippable video after odd-indexed combats.
		if (!Singleton<GameManager>.Instance.PersistentData.realPurchaseMade && Singleton<GameManager>.Instance.StoryModeManager.CombatIndex.IsOdd())
		{
			PriledexUnit.Ads.ShowSkippableVideo();
		}
	}

	public void ContinueButtonAction()
	{
		Close();
		Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.StoryProgress;
		// mainMenuInitialScreen is set before the scene load so the main menu can open on the
		// story progress screen.
		SceneManager.LoadScene("MainMenu");
	}
}
