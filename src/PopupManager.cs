/*
 * Creates popups from a serialized prefab list under a child canvas and finds ones already open.
 * Showing by index or by type instantiates the prefab, parents it to the canvas, raises
 * OnPopupOpen and returns it. ShowPopupOnce records a PlayerPrefs flag per identifier, so that
 * popup appears only the first time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefab("PopupManager", true)]
public class PopupManager : Singleton<PopupManager>
{
    [SerializeField] private Canvas childCanvas;
    [SerializeField] private List<Popup> popupWindowPrefabs;
    public event Action<Popup> OnPopupOpen = delegate { };

    public bool HasPopup<T>() where T : Popup
    {
        // Searches the canvas children, so only popups still in the hierarchy count, including
        // closed ones waiting out their delayed destroy.
        return childCanvas.GetComponentInChildren<T>() != null;
    }

    public T GetPopup<T>() where T : Popup
    {
        T popup = childCanvas.GetComponentInChildren<T>();
        if (popup != null)
        {
            return popup;
        }
        return null;
    }

    public Popup ShowPopup(int popupIndex)
    {
        // We instantiate the popup via its reference on the list
        Popup popup = Instantiate(popupWindowPrefabs[popupIndex]);
        // Passing false keeps the prefab's local layout instead of its world position.
        popup.transform.SetParent(childCanvas.transform, false);

        OnPopupOpen.Invoke(popup);
        return popup;
    }

    public T ShowPopup<T>() where T : Popup
    {
        for (int i = 0; i < popupWindowPrefabs.Count; i++)
        {
            // The first prefab carrying a T component wins; if none has one, null is returned.
            T selectedPopup = popupWindowPrefabs[i].GetComponent<T>();

            if (selectedPopup != null)
            {
                Popup popup = Instantiate(popupWindowPrefabs[i]);
                popup.transform.SetParent(childCanvas.transform, false);

                OnPopupOpen.Invoke(popup);

                return popup.GetComponent<T>();
            }
        }

        return null;
    }

    public T ShowPopupOnce<T>(string identifier) where T : Popup
    {
        string popupFlagKey = "PopupManager.OneTimePopups." + identifier;
        if (!PlayerPrefs.HasKey(popupFlagKey))
        {
            // The flag is set before showing, so later calls return null even if no prefab matched
            // this time.
            PlayerPrefs.SetInt(popupFlagKey, 1);
            return ShowPopup<T>();
        }

        return null;
    }
}
