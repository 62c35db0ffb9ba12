/*
 * Closes itself and then raises either the create-game or the join-game event; both default to
 * empty delegates, so Invoke works without subscribers.
 */
using UnityEngine;

public class OnlineModePopup : Popup
{
    public event System.Action OnCreateGameRequest = delegate { };
    public event System.Action OnJoinToGameRequest = delegate { };

    public void CreateGameButtonAction()
    {
        Close();
        OnCreateGameRequest.Invoke();
    }

    public void JoinToGameButtonAction()
    {
        Close();
        OnJoinToGameRequest.Invoke();
    }
}
