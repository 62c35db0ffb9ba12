using System;

/// <summary>
/// The versus menu: survival, arcade and online play.
/// </summary>
public class VersusMenuScreen : BaseScreen
{
    public event Action OnSurvivalButtonPressed = () => { };
    public event Action OnArcadeButtonPressed = () => { };
    public event Action OnMultiplayerHostRequest = () => { };
    public event Action OnMultiplayerClientRequest = () => { };
    public event Action OnBackButtonPressed = () => { };

    public void SurvivalButtonAction()
    {
        OnSurvivalButtonPressed();
    }

    public void ArcadeButtonAction()
    {
        OnArcadeButtonPressed();
    }

    /// <summary>
    /// Online play asks first whether to create a game (host) or join one (client).
    /// </summary>
    public void OnlineButtonAction()
    {
        OnlineModePopup popup = Singleton<PopupManager>.Instance.ShowPopup<OnlineModePopup>();
        popup.OnCreateGameRequest += () => OnMultiplayerHostRequest();
        popup.OnJoinToGameRequest += () => OnMultiplayerClientRequest();
    }

    public void BackButtonAction()
    {
        OnBackButtonPressed();
    }
}
