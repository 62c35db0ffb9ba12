/*
 * Each button closes the popup first and then raises its local or cloud event; the empty default
 * delegates let Invoke run without subscribers.
 */
using UnityEngine;

public class IdentityModePopup : Popup
{
    public event System.Action OnLocalModeRequest = delegate { };
    public event System.Action OnCloudModeRequest = delegate { };

    public void LocalModeButtonAction()
    {
        Close();
        OnLocalModeRequest.Invoke();
    }

    public void CloudModeButtonAction()
    {
        Close();
        OnCloudModeRequest.Invoke();
    }
}
