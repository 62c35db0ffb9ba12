/*
 * Pause menu that opens settings or returns to the main menu. In story mode, leaving needs
 * confirmation. On leave, the player's remaining life and team are stored, and the main menu
 * reopens on story progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGamePopup : Popup {
    public void ShowOptionsPopup()
    {
        PopupManager.Instance.ShowPopup<SettingsPopup>();
    }

    public void ReturnToMainMenu()
    {
        if (GameManager.Instance.gameMode == PlayMode.Story)
        {
            // Only OnNegativeResponse, shown as the Leave button, is handled; pressing Stay runs
            // nothing here.
            YesNoPopup popup = PopupManager.Instance.ShowPopup<YesNoPopup>();
            popup.TitleText = Localization.GetString("Popup.LeavingStoryBattle.Title");
            popup.CaptionText = Localization.GetString("Popup.LeavingStoryBattle.Caption");
            popup.NegativeButtonText = Localization.GetString("UI.Button.Leave");
            popup.PositiveButtonText = Localization.GetString("UI.Button.Stay");
            popup.OnNegativeResponse += () =>
            {
                Close();
                // Player 1's current life over its maximum becomes the selected member's health
                // ratio before the team is converted to persistent data.
                float playerLifeRatio = UFE.GetPlayer1().currentLifePoints / UFE.GetPlayer1().lifePoints;
                GameManager.Instance.StoryModeManager.PlayerTeam.SelectedMember.HealthRatio = playerLifeRatio;
                GameManager.Instance.PersistentData.currentChapterTeam = GameManager.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();

                // Set before loading so the main menu scene knows which screen to open.
                GameManager.Instance.mainMenuInitialScreen = GameScreen.StoryProgress;
                SceneManager.LoadScene("MainMenu");             
            };
        }
        else
        {
            Close();
            GameManager.Instance.mainMenuInitialScreen = GameScreen.Main;
            SceneManager.LoadScene("MainMenu");
        }
    }
}
