using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for every popup; the CanvasGroup is needed because the open state toggles input blocking on
/// it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class Popup : MonoBehaviour
{
    // Inspector value serialization
    [SerializeField] protected Animator popupPanelAnimator;
    [SerializeField] protected Button acceptButton;
    [SerializeField] protected Button closeButton;
    [SerializeField] protected bool closeOnAccept = true;

    // Other variables
    protected CanvasGroup canvasGroup;
    /// <summary>
    /// The on-screen pad canvas is hidden while a popup is open and shown again on close.
    /// </summary>
    private GameObject ufePadCanvas;

    // Called when the popup is opened and when it should be closed
    public event Action OnPopupAccept = delegate { };
    public event Action OnPopupClose = delegate { };

    // Property that sets a popup's opened or closed state
    public bool Shown
    {
        // Reading Shown needs an animator; writing it works without one.
        get => popupPanelAnimator.GetBool("Shown");
        set => SetOpenedState(value);
    }

    // Called on the inherited class when using its value
    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (ufePadCanvas == null)
        {
            // Found by name, so renaming the pad canvas silently turns off the hide and show.
            ufePadCanvas = GameObject.Find("CF2-Canvas");
        }

        if (ufePadCanvas != null)
        {
            ufePadCanvas.SetActive(false);
        }

        // Initializing button values, if present
        if (acceptButton != null)
            acceptButton.onClick.AddListener(Accept);

        // Initializing button values, if present
        if (closeButton != null)
            closeButton.onClick.AddListener(Close);
    }

    // Utility method for setting a popup's state
    protected void SetOpenedState(bool opened)
    {
        if (popupPanelAnimator != null)
            popupPanelAnimator.SetBool("Shown", opened);

        // Blocking raycasts and interactability follow the open state, so a closing popup stops
        // taking taps at once.
        canvasGroup.blocksRaycasts = opened;
        canvasGroup.interactable = opened;
    }

    // Action to trigger when a popup is meant to be closed
    protected virtual void ClosingAction()
    {
        if (ufePadCanvas != null)
        {
            ufePadCanvas.SetActive(true);
        }
    }

    // Action to trigger when a popup is meant to be accepted
    protected virtual void AcceptingAction()
    {

    }

    // Utility method for when a popup is meant to be accepted
    protected void Accept()
    {
        AcceptingAction();
        // The accept event fires before any close, so listeners run while the popup is still open.
        OnPopupAccept.Invoke();

        if (closeOnAccept)
        {
            Close();
        }
    }

    // Utility method for when a popup is meant to be closed
    protected void Close()
    {
        // Order: subclass cleanup, then close listeners, then input off; the object lives 0.5
        // seconds more, likely for the hide animation.
        ClosingAction();
        OnPopupClose.Invoke();
        SetOpenedState(false);
        // Calling Close twice raises the close event twice.
        Destroy(gameObject, 0.5f);
    }
}
