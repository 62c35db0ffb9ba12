/*
 * Picks the storage backend from a stored player preference, asking through a popup on first
 * launch, and then loads PersistentData through that backend. When the load reports back, the
 * handler unsubscribes and closes any waiting popup. If a cloud load failed, it falls back to the
 * device store. Otherwise it installs the data, using new defaults when none came back, applies
 * its language, and opens the main menu on the splash screen.
 */
using PriledexEntity;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// First scene: chooses the save (device or cloud), loads the progress and opens the main menu.
/// </summary>
public class Preloader : MonoBehaviour
{
    /// <summary>
    /// 0 for the device save, 1 for the cloud save; unset until the player has chosen.
    /// </summary>
    public const string authModeKey = "Preloader.AuthMode";

    /// <summary>
    /// This is set only when cloud mode was chosen from the popup, so the load handler knows
    /// whether there is a popup to close.
    /// </summary>
    private WaitingPopup waitingPopup;

    private void Start()
    {
        if (!PlayerPrefs.HasKey(authModeKey))
        {
            IdentityModePopup popup = Singleton<PopupManager>.Instance.ShowPopup<IdentityModePopup>();
            popup.OnLocalModeRequest += IdentityModePopup_OnLocalModeRequested;
            popup.OnCloudModeRequest += IdentityModePopup_OnCloudModeRequested;
        }
        else if (PlayerPrefs.GetInt(authModeKey) == 1)
        {
            LoadWith<GooglePlayStorageAdapter>();
        }
        else
        {
            LoadWith<StandaloneEncryptedStorageAdapter>();
        }
    }

    private void IdentityModePopup_OnLocalModeRequested()
    {
        PlayerPrefs.SetInt(authModeKey, 0);
        LoadWith<StandaloneEncryptedStorageAdapter>();
    }

    private void IdentityModePopup_OnCloudModeRequested()
    {
        waitingPopup = Singleton<PopupManager>.Instance.ShowPopup<WaitingPopup>();
        waitingPopup.CaptionText = Localization.GetString("Popup.WaitingToConnect.3");
        LoadWith<GooglePlayStorageAdapter>();
    }

    private void LoadWith<T>() where T : IStorageAdapter, new()
    {
        PriledexUnit.Storage.SetCurrentAdapter<T>();
        PriledexUnit.Storage.Current.OnLoad += Storage_OnLoaded;
        // The handler is subscribed before Load is called, so a result that is reported straight
        // away is still caught; the handler removes the subscription itself.
        PriledexUnit.Storage.Current.Load<PersistentData>();
    }

    private void Storage_OnLoaded(IStorageAdapter storageAdapter, StorageAdapterRequestResult result, object data)
    {
        storageAdapter.OnLoad -= Storage_OnLoaded;
        if (waitingPopup != null)
        {
            waitingPopup.ForceClose();
        }
        if (storageAdapter is GooglePlayStorageAdapter)
        {
            // A failed cloud load falls back to the device save.
            if (result == StorageAdapterRequestResult.Fail)
            {
                // On this fallback the preference is not written, so on a first launch the next
                // start asks again.
                LoadWith<StandaloneEncryptedStorageAdapter>();
                return;
            }
            // The cloud choice is recorded only after a cloud load succeeds.
            PlayerPrefs.SetInt(authModeKey, 1);
        }

        // Anything that is not a PersistentData, null included, is replaced by a new save with
        // default values.
        PersistentData persistentData = data as PersistentData ?? new PersistentData();
        Singleton<GameManager>.Instance.PersistentData = persistentData;
        Localization.CurrentLanguage = persistentData.language;
        Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.Splash;
        SceneManager.LoadScene("MainMenu");
    }
}
