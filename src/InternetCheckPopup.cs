/*
 * Closes on retry only when Unity reports some kind of network reachability; otherwise the press
 * does nothing.
 */
using UnityEngine;

public class InternetCheckPopup : Popup
{
    public void RetryButtonAction()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Close();
        }
    }
}
