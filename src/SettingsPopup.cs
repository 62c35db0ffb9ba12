/*
 * Settings popup that loads the saved music, sound and effects flags and the language into its
 * controls, and writes changes back to the shared persistent data. It also runs the cloud-save
 * connect flow: Connect asks the Google Play storage adapter to load, OnCloudLoaded handles the
 * answer, and the isCurrentlyConnecting flag ties the two together and drives the connect button's
 * label. Update rechecks reachability and the button state every frame.
 */
using PriledexEntity;
using ControlFreak2;
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsPopup : Popup
{
	[SerializeField]
	private Toggle musicToggle;

	[SerializeField]
	private Toggle soundToggle;

	[SerializeField]
	private Toggle effectsToggle;

	[SerializeField]
	private Image languageIcon;

	[SerializeField]
	private Button buttonConnect;

	[SerializeField]
	private LocalizedText buttonConnectText;

	[SerializeField]
	private Sprite enIcon;

	[SerializeField]
	private Sprite esIcon;

	/// <summary>
	/// True from Connect until OnCloudLoaded runs; it blocks a second Connect and selects the
	/// waiting label.
	/// </summary>
	private bool isCurrentlyConnecting;

	protected override void Awake()
	{
		base.Awake();
		// Any current language other than "es" (case-insensitive) shows the English icon.
		languageIcon.sprite = Localization.CurrentLanguage.EqualsIgnoreCase("es") ? esIcon : enIcon;
		musicToggle.isOn = Singleton<GameManager>.Instance.PersistentData.musicOn;
		soundToggle.isOn = Singleton<GameManager>.Instance.PersistentData.soundOn;
		effectsToggle.isOn = Singleton<GameManager>.Instance.PersistentData.effectsOn;
		SetConnectButton();
	}

	private void Update()
	{
		// This is re-evaluated every frame, so the button reappears as soon as the network becomes
		// reachable again.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			buttonConnect.gameObject.SetActive(false);
		}
		else
		{
			buttonConnect.gameObject.SetActive(true);
		}
		SetConnectButton();
	}

	public void SetConnectButton()
	{
		// Once the Google Play adapter is current, the button stays disabled with the connected
		// label.
		if (PriledexUnit.Storage.Current is GooglePlayStorageAdapter)
		{
			buttonConnectText.SetKey("Popup.Settings.Connected");
			buttonConnect.interactable = false;
		}
		else
		{
			buttonConnectText.SetKey(isCurrentlyConnecting ? "Popup.WaitingToConnect.3" : "Popup.Settings.NoConnected");
			buttonConnect.interactable = !isCurrentlyConnecting;
		}
	}

	public void SearchAndOpenCheatsPanel()
	{
		GameObject cheatsPanel = GameObject.FindGameObjectWithTag("CheatsPanel");
		if (cheatsPanel != null)
		{
			CheatController cheatController = cheatsPanel.GetComponent<CheatController>();
			if (cheatController != null)
			{
				cheatController.Show();
			}
		}
	}

	public void SwitchLanguage()
	{
		// Only "en" switches to Spanish; any other stored value, including "es", switches to
		// English.
		if (Singleton<GameManager>.Instance.PersistentData.language.EqualsIgnoreCase("en"))
		{
			Singleton<GameManager>.Instance.PersistentData.language = "es";
			Localization.CurrentLanguage = "es";
			languageIcon.sprite = esIcon;
		}
		else
		{
			Singleton<GameManager>.Instance.PersistentData.language = "en";
			Localization.CurrentLanguage = "en";
			languageIcon.sprite = enIcon;
		}
	}

	public void MusicSwitch(bool active)
	{
		Singleton<GameManager>.Instance.PersistentData.musicOn = active;
		Singleton<AudioManager>.Instance.MusicMuted = !active;
		// Volume is all or nothing: 1 when on, 0 when off.
		UFE.SetMusicVolume(active ? 1f : 0f);
	}

	public void SoundSwitch(bool active)
	{
		Singleton<GameManager>.Instance.PersistentData.soundOn = active;
		Singleton<AudioManager>.Instance.EffectSoundMuted = !active;
		UFE.SetSoundFXVolume(active ? 1f : 0f);
	}

	public void FxSwitch(bool active)
	{
		Singleton<GameManager>.Instance.PersistentData.effectsOn = active;
		// The main camera's first child is toggled together with its outline effect.
		Camera.main.transform.GetChild(0).gameObject.SetActive(active);
		Camera.main.GetComponent<cakeslice.OutlineEffect>().enabled = active;
	}

	public void Connect()
	{
		// Connecting only starts from the standalone encrypted adapter; the handler is subscribed
		// before Load so a result raised during Load is not missed.
		if (PriledexUnit.Storage.Current is StandaloneEncryptedStorageAdapter && !isCurrentlyConnecting)
		{
			isCurrentlyConnecting = true;
			IStorageAdapter adapter = PriledexUnit.Storage.GetAdapter<GooglePlayStorageAdapter>();
			adapter.OnLoad += OnCloudLoaded;
			adapter.Load<PersistentData>();
			SetConnectButton();
		}
	}

	private void OnCloudLoaded(IStorageAdapter storageAdapter, StorageAdapterRequestResult result, object data)
	{
		isCurrentlyConnecting = false;
		IStorageAdapter adapter = PriledexUnit.Storage.GetAdapter<GooglePlayStorageAdapter>();
		// The handler is removed first so a later Connect does not attach a second one.
		adapter.OnLoad -= OnCloudLoaded;
		switch (result)
		{
		case StorageAdapterRequestResult.Fail:
		{
			MessageBoxPopup messageBoxPopup = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
			messageBoxPopup.TitleText = Localization.CurrentLanguage == "es" ? "Error de conexión" : "Connection error";
			messageBoxPopup.CaptionText = Localization.CurrentLanguage == "es" ? "No se ha podido conectar con Google Play Services. " : "Couldn't connect to Google Play Services. ";
			messageBoxPopup.CaptionText += data.ToString();
			messageBoxPopup.ButtonText = Localization.CurrentLanguage == "es" ? "Aceptar" : "OK";
			break;
		}
		case StorageAdapterRequestResult.Success:
		{
			PlayerPrefs.SetInt(Preloader.authModeKey, 1);
			PriledexUnit.Storage.SetCurrentAdapter<GooglePlayStorageAdapter>();
			PersistentData persistentData = data as PersistentData;
			// Cloud data replaces local data only when it is worth strictly more: for example,
			// cloud 120 against local 80 takes the cloud copy, while 80 against 80 keeps the local
			// copy.
			if (persistentData != null && persistentData.WorthValue > Singleton<GameManager>.Instance.PersistentData.WorthValue)
			{
				Singleton<GameManager>.Instance.PersistentData = persistentData;
			}
			break;
		}
		case StorageAdapterRequestResult.Empty:
			// With no cloud save yet, this switches to the cloud adapter and uploads the local
			// data as the first save.
			PlayerPrefs.SetInt(Preloader.authModeKey, 1);
			PriledexUnit.Storage.SetCurrentAdapter<GooglePlayStorageAdapter>();
			PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
			break;
		}
		SetConnectButton();
	}
}
