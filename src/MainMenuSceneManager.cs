/*
 * Drives the main menu scene. Awake restores the saved audio settings, attaches a handler to each
 * menu screen, decoration and game-manager event, and then opens the screen named by
 * GameManager.mainMenuInitialScreen. Most screen events either switch screens through
 * ScreenManager and play a UI sound, or set GameManager.gameMode and hand a fight request to a
 * manager. Those managers answer through events that either load the fight preloader scene or make
 * the UI interactable again. Choices travel between screens through private fields or
 * PersistentData, which is saved at many of these steps. Two coroutines run alongside: one shows
 * level-up popups in turn, and the other polls every four seconds for a finished training session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriledexEntity;
using Extensions.System;
using Extensions.System.Colections;
using Extensions.UnityEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Instance fields are lost each time this scene reloads. Anything that must survive a reload, such
/// as the chapter to resume or the screen to open, is therefore written to GameManager before
/// LoadScene is called.
/// </summary>
public class MainMenuSceneManager : MonoBehaviour
{

	public static int adCount;
    #region Inspector

    /// <summary>
    /// Clips are set in the Inspector. In most handlers uiBeep plays when opening a screen,
    /// uiContinue when confirming a pick or starting a fight, and uiBack when leaving a screen.
    /// menuMusic starts in Awake and stops in OnDestroy.
    /// </summary>
    [SerializeField]
    private AudioClip uiBeep;

    [SerializeField]
    private AudioClip uiContinue;

    [SerializeField]
    private AudioClip uiBack;

    [SerializeField]
    private AudioClip menuMusic;

    #endregion

    #region Private Fields

    /// <summary>
    /// Character chosen on CharacterPickScreen outside Practice mode.
    /// StagePickScreen_OnContinueButtonPressed reads it back once a stage is picked.
    /// </summary>
    private int selectedCharacterForPlayer1;

    private int selectedCharacterForPlayer2;

    /// <summary>
    /// Set to the ended chapter's identifier plus one when the next-chapter popup opens.
    /// </summary>
    private int nextChapterId;

    #endregion

    #region Unity Methods
    /// <summary>
    /// SubscribeToEvents runs before the Save below, so OnGameSave also reports the result of this
    /// first save of the scene.
    /// </summary>
    private void Awake()
    {
        SubscribeToEvents();
        // Replaces the non-public static list delayedSynchronizedActions on UFE with a new empty
        // list, so any actions still queued there are discarded on each menu load. GetField
        // returns null when no such static non-public field exists, and SetValue would then throw.
        var field = typeof(UFE).GetField("delayedSynchronizedActions",System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static);
        field.SetValue(null,new List<DelayedAction>());

        PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);

        // Time-based interstitials are shown only while realPurchaseMade is false.
        if (!Singleton<GameManager>.Instance.PersistentData.realPurchaseMade)
            PriledexUnit.Ads.ShowTimeBasedInterstitial();

        // The saved on/off flags set both the AudioManager mute states and UFE's volumes, with on
        // mapped to 1 and off mapped to 0.
        Singleton<AudioManager>.Instance.AmbientSoundMuted = !Singleton<GameManager>.Instance.PersistentData.soundOn;
        Singleton<AudioManager>.Instance.MusicMuted = !Singleton<GameManager>.Instance.PersistentData.musicOn;
        UFE.SetMusicVolume(Singleton<GameManager>.Instance.PersistentData.musicOn ? 1f : 0f);
        UFE.SetSoundFXVolume(Singleton<GameManager>.Instance.PersistentData.soundOn ? 1f : 0f);
        Singleton<AudioManager>.Instance.PlayMusic(menuMusic);

        ScreenManager screenManager = Singleton<ScreenManager>.Instance;
        screenManager.GetScreenOfType<SplashScreen>().OnPointerUp += SplashScreen_OnPointerUp;

        screenManager.GetScreenOfType<MainScreen>().OnVersusModeButtonPress += MainScreen_VersusModeButtonPressed;
        screenManager.GetScreenOfType<MainScreen>().OnStoryModeButtonPress += MainScreen_StoryModeButtonPressed;
        screenManager.GetScreenOfType<MainScreen>().OnTrainingModeButtonPress += MainScreen_TrainingModeButtonPressed;
        screenManager.GetScreenOfType<MainScreen>().OnCollectionButtonPress += MainScreen_CollectionButtonPressed;

        screenManager.GetScreenOfType<VersusMenuScreen>().OnSurvivalButtonPressed +=
            VersusMenuScreen_OnSurvivalButtonPressed;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnArcadeButtonPressed +=
            VersusMenuScreen_OnArcadeButtonPressed;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnMultiplayerHostRequest +=
            VersusMenuScreen_OnMultiplayerHostRequested;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnMultiplayerClientRequest +=
            VersusMenuScreen_OnMultiplayerClientRequested;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnBackButtonPressed += VersusMenuScreen_OnBackButtonPressed;

        screenManager.GetScreenOfType<StoryChapterSelectionScreen>().OnBackButtonPress +=
            OnStoryChapterSelectionScreen_BackButtonPressed;
        screenManager.GetScreenOfType<StoryChapterSelectionScreen>().OnContinueConfirm +=
            OnStoryChapterSelectionScreen_ContinueConfirmed;

        screenManager.GetScreenOfType<StoryChapterProgressScreen>().OnReturnButtonPress +=
            OnStoryChapterProgressScreen_ReturnButtonPressed;
        screenManager.GetScreenOfType<StoryChapterProgressScreen>().OnBattleButtonPress +=
            OnStoryChapterProgressScreen_BattleButtonPressed;
        screenManager.GetScreenOfType<StoryChapterProgressScreen>().OnCurrentStoryChapterEnd +=
            OnStoryChapterProgressCurrent_StoryChapterEnded;

        screenManager.GetScreenOfType<CollectionScreen>().OnUnlockButtonPress += CollectionScreen_OnUnlockButtonPressed;
        screenManager.GetScreenOfType<CollectionScreen>().OnBackButtonPress += CollectionScreen_OnBackButtonPressed;

        screenManager.GetScreenOfType<GymScreen>().OnPracticeButtonPressed += GymScreen_OnPracticeButtonPressed;
        screenManager.GetScreenOfType<GymScreen>().OnTrainButtonPressed += GymScreen_OnTrainButtonPressed;
        screenManager.GetScreenOfType<GymScreen>().OnTrainSkipButtonPressed += GymScreen_OnTrainSkipButtonPressed;
        screenManager.GetScreenOfType<GymScreen>().OnBackButtonPressed += GymScreen_OnBackButtonPressed;

        screenManager.GetScreenOfType<CharacterTrainScreen>().OnBackButtonPress +=
            CharacterTrainScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<CharacterTrainScreen>().OnTrainButtonPress +=
            CharacterTrainScreen_OnTrainButtonPressed;

        screenManager.GetScreenOfType<StoryVictoryScreen>().OnContinuePress += StoryVictoryScreen_OnContinuePress;

        screenManager.GetScreenOfType<CharacterPickScreen>().OnBackButtonPress += CharacterPickScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<CharacterPickScreen>().OnContinueButtonPress +=
            CharacterPickScreen_OnContinueButtonPressed;
        screenManager.GetScreenOfType<TeamPickScreen>().OnBackButtonPress += OnTeamScreenBackButtonPressed;
        screenManager.GetScreenOfType<TeamPickScreen>().OnContinueButtonPress += OnTeamScreenContinueButtonPressed;
        screenManager.GetScreenOfType<StagePickScreen>().OnBackButtonPress += StagePickScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<StagePickScreen>().OnContinueButtonPress +=
            StagePickScreen_OnContinueButtonPressed;

        screenManager.GetScreenOfType<ShopScreen>().OnBackButtonPress += ShopScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForEnergyRequest += ShopScreen_OnVideoForEnergyRequested;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForGemsRequest += ShopScreen_OnVideoForGemsRequested;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForPuRequest += ShopScreen_OnVideoForPuRequested;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForHealthRequest += ShopScreen_OnVideoForHealthRequested;
        // The shop button lives on UpperBarDecoration rather than on a single screen. For that
        // reason ShopScreen_OnBackButtonPressed returns to whichever screen came before instead of
        // a fixed one.
        screenManager.GetDecorationOfType<UpperBarDecoration>().OnSettingsButtonPressed += OnSettingsButtonPressed;
        screenManager.GetDecorationOfType<UpperBarDecoration>().OnShopButtonPressed += OnShopButtonPressed;

        // Chooses the first screen to show. StoryProgress is the value OnNextChapterRequested
        // stores before reloading this scene; its branch refreshes the progress screen from
        // StoryModeManager and clears its selection before showing it. Any value not listed here
        // makes no SetInitialScreen call.
        switch (Singleton<GameManager>.Instance.mainMenuInitialScreen)
        {
            case GameScreen.Splash:
                screenManager.SetInitialScreen<SplashScreen>();
                break;
            case GameScreen.Main:
                screenManager.SetInitialScreen<MainScreen>();
                break;
            case GameScreen.CharacterSelection:
                screenManager.SetInitialScreen<CharacterPickScreen>();
                break;
            case GameScreen.TeamSelection:
                screenManager.SetInitialScreen<TeamPickScreen>();
                break;
            case GameScreen.StoryChapterSelection:
                screenManager.SetInitialScreen<StoryChapterSelectionScreen>();
                break;
            case GameScreen.StoryProgress:
                screenManager.GetScreenOfType<StoryChapterProgressScreen>().UpdateFromStoryModeManager();
                screenManager.GetScreenOfType<StoryChapterProgressScreen>().ResetSelectionStatus();
                screenManager.SetInitialScreen<StoryChapterProgressScreen>();
                break;
        }

        // Host and client are both deinitialized on every menu load, whatever mode ran before.
        Singleton<GameManager>.Instance.GameHost.Deinitialize();
        Singleton<GameManager>.Instance.GameClient.Deinitialize();

        // Characters promoted since the last check get their level-up popups as soon as the menu
        // loads.
        ManageLevelUps();

        // The training poll runs for as long as this object lives, because Unity stops a
        // MonoBehaviour's coroutines when it is destroyed.
        StartCoroutine(StartCheckingTrainedCharacter());

        // realtimeSinceStartup counts seconds since the app started, so no menu load in the first
        // 200 seconds shows the offline popup. After that, every menu load while the network is
        // unreachable shows it.
        if (Time.realtimeSinceStartup > 200 &&
            Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.Instance.ShowPopup<InternetCheckPopup>();
        }
    }

    /// <summary>
    /// The AudioManager instance is null-checked before music is stopped. UnsubscribeToEvents
    /// applies the same guard to Storage, GameManager and Ads, so teardown still runs when those
    /// are gone.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<AudioManager>.Instance != null)
        {
            Singleton<AudioManager>.Instance.StopMusic();
        }

        UnsubscribeToEvents();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Called from Awake and again after a training-complete message closes. ToList enumerates
    /// PromoteCharacters' result immediately. The popup coroutine starts only when that result
    /// holds at least one character identifier.
    /// </summary>
    private void ManageLevelUps()
    {
        IList<int> leveledUpCharacters = Singleton<GameManager>.Instance.PersistentData.PromoteCharacters().ToList();
        if (leveledUpCharacters.Count > 0)
        {
            StartCoroutine(StartShowingLeveledUpCharacters(leveledUpCharacters));
        }
    }

    #endregion

    #region Events (Subscribe & Unsubscribe & Common)

    /// <summary>
    /// Each handler attached here has a matching removal in UnsubscribeToEvents, and the two lists
    /// must stay in step. Where these objects outlive the scene, a missing removal would leave a
    /// destroyed menu's handler attached, and each reload would add another.
    /// </summary>
    private void SubscribeToEvents()
    {
        PriledexUnit.Storage.OnSave += OnGameSave;

        Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady += OnFightPreparationReadied;
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail += OnFightPreparationFailed;
        Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess += OnSurvivalFightRequestSucceded;
        Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail += OnSurvivalFightRequestFailed;
        Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestSuccess += OnStoryFightRequestSucceded;
        Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestFail += OnStoryFightRequestFailed;

        PriledexUnit.Ads.OnRewardObtain += AdsManager_OnRewardFromVideoReceived;
    }

    /// <summary>
    /// Only logs. Success writes a fixed line; any other result logs the data object passed with
    /// it.
    /// </summary>
    private void OnGameSave(IStorageAdapter storageAdapter, StorageAdapterRequestResult requestResult, object data)
    {
        if (requestResult == StorageAdapterRequestResult.Success)
        {
            Debug.Log("PriledexIdentity: Game saved successfully!");
        }
        else
        {
            Debug.LogFormat("PriledexIdentity: Game was not saved. {0}", data);
        }
    }
    private void UnsubscribeToEvents()
    {
        if (PriledexUnit.Storage != null)
        {
            PriledexUnit.Storage.OnSave -= OnGameSave;
        }

        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady -= OnFightPreparationReadied;
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail -= OnFightPreparationFailed;
            Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess -= OnSurvivalFightRequestSucceded;
            Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail -= OnSurvivalFightRequestFailed;
            Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestSuccess -= OnStoryFightRequestSucceded;
            Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestFail -= OnStoryFightRequestFailed;
        }

        if (PriledexUnit.Ads != null)
        {
            PriledexUnit.Ads.OnRewardObtain -= AdsManager_OnRewardFromVideoReceived;
        }
    }
    #endregion

    #region Screen Events

    private void SplashScreen_OnPointerUp()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    private void MainScreen_StoryModeButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterSelectionScreen>();

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void MainScreen_VersusModeButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<VersusMenuScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void MainScreen_TrainingModeButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void MainScreen_CollectionButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<CollectionScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }


    /// <summary>
    /// Survival continues at TeamPickScreen, whose continue handler hands the team to
    /// SurvivalModeManager. The gameMode stored here decides how the pick screens' back and
    /// continue handlers branch later.
    /// </summary>
    private void VersusMenuScreen_OnSurvivalButtonPressed()
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Survival;
        Singleton<ScreenManager>.Instance.SwitchToScreen<TeamPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void VersusMenuScreen_OnArcadeButtonPressed()
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Versus;
        Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// The two multiplayer handlers differ only in isNetworkHost, and both leave the menu screens
    /// for the OnlineMenu scene. Unity applies LoadScene at the end of the frame, so this object
    /// still exists for the sound call that follows.
    /// </summary>
    private void VersusMenuScreen_OnMultiplayerHostRequested()
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Online;
        Singleton<GameManager>.Instance.isNetworkHost = true;

        SceneManager.LoadScene("OnlineMenu");

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void VersusMenuScreen_OnMultiplayerClientRequested()
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Online;
        Singleton<GameManager>.Instance.isNetworkHost = false;

        SceneManager.LoadScene("OnlineMenu");

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void VersusMenuScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// The popup is told which character it concerns. When it closes, the collection's buttons are
    /// rebuilt and the same character is selected again, so the screen reflects whatever the popup
    /// changed.
    /// </summary>
    private void CollectionScreen_OnUnlockButtonPressed(int characterIdentifier)
    {
        CharacterUnlockPopup popup = Singleton<PopupManager>.Instance.ShowPopup<CharacterUnlockPopup>();
        popup.CharacterIdentifier = characterIdentifier;
        popup.OnPopupClose += () =>
        {
            Singleton<ScreenManager>.Instance.GetScreenOfType<CollectionScreen>().CreateCharacterButtons();
            Singleton<ScreenManager>.Instance.GetScreenOfType<CollectionScreen>()
                .OnCharacterButtonPressed(
                    Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterIdentifier));
        };

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    private void CollectionScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    private void GymScreen_OnPracticeButtonPressed()
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Practice;
        Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// A trainingCharacterIdentifier of 0 or more means a character is already training; completion
    /// resets it to -1. Only one character can therefore train at a time, and a second request
    /// shows TrainingOccupiedPopup instead.
    /// </summary>
    private void GymScreen_OnTrainButtonPressed()
    {
        if (Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
        {
            Singleton<PopupManager>.Instance.ShowPopup<TrainingOccupiedPopup>();
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterTrainScreen>();
            Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
        }
    }

    /// <summary>
    /// Skipping is offered only while a character is training. Otherwise the press does nothing,
    /// not even a sound.
    /// </summary>
    private void GymScreen_OnTrainSkipButtonPressed()
    {
        if (Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
        {
            Singleton<PopupManager>.Instance.ShowPopup<TrainingSkipPopup>();
        }
    }

    private void GymScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    private void CharacterTrainScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Training starts with the time delivered in TimeManager's callback. The screen switch and the
    /// save happen only when that callback runs, so the train screen stays up until then.
    /// </summary>
    private void CharacterTrainScreen_OnTrainButtonPressed(int characterIdentifier)
    {
        Singleton<GameManager>.Instance.TimeManager.RequestTimeWithCallback((TimeManagerResult time) => {
            Singleton<GameManager>.Instance.PersistentData.StartTraining(characterIdentifier, time.AsDateTime);
            Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
        });
    }

    private void OnStoryChapterSelectionScreen_BackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// If PersistentData already holds this chapter as current, the chapter resumes with its saved
    /// team and goes straight to the progress screen. Any other chapter becomes current with no
    /// traversed nodes, and the player first picks a team, which OnTeamScreenContinueButtonPressed
    /// builds. Example: with currentChapterIdentifier 2, choosing chapter 2 resumes it, while
    /// choosing chapter 3 overwrites the value with 3 and clears the nodes. Nothing is saved in
    /// this method.
    /// </summary>
    private void OnStoryChapterSelectionScreen_ContinueConfirmed(StoryChapter storyChapter)
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Story;
        Singleton<GameManager>.Instance.StoryModeManager.InitializeStoryChapter(storyChapter);

        if (Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier == storyChapter.Identifier)
        {
            PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;

            Singleton<GameManager>.Instance.StoryModeManager.InitializeTeamFromSaveData(
                persistentData.currentChapterTeam);
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterProgressScreen>();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>()
                .UpdateFromStoryModeManager();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>().ResetSelectionStatus();
        }
        else
        {
            PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
            persistentData.currentChapterIdentifier = storyChapter.Identifier;
            persistentData.currentChapterTraversedNodes = new int[0];
            Singleton<ScreenManager>.Instance.SwitchToScreen<TeamPickScreen>();
        }
    }

    private void OnStoryChapterProgressScreen_ReturnButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// The outcome comes back through StoryModeManager's success or fail events, handled further
    /// down.
    /// </summary>
    private void OnStoryChapterProgressScreen_BattleButtonPressed()
    {
        Singleton<GameManager>.Instance.StoryModeManager.RequestFight();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// There are three outcomes when a chapter ends. With 6 or more completed chapters the victory
    /// screen opens. If the team can still fight, the chapter pointer and nodes are cleared and
    /// saved, then the player is asked whether to go on. Otherwise the same state is cleared and
    /// saved, and the menu returns to MainScreen. The current identifier is captured before it is
    /// reset to -1.
    /// </summary>
    private void OnStoryChapterProgressCurrent_StoryChapterEnded()
    {
        PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
        if (persistentData.CompletedChapterCount() >= 6)
        {
           Singleton<ScreenManager>.Instance.SwitchToScreen<StoryVictoryScreen>();
        }
        else if (Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.IsAbleToFight)
        {
            int identifier = persistentData.currentChapterIdentifier;
            persistentData.currentChapterIdentifier = -1;
            persistentData.currentChapterTraversedNodes = new int[0];
            PriledexUnit.Storage.Current.Save(persistentData);

            var popup = Singleton<PopupManager>.Instance.ShowPopup<YesNoPopup>();
            popup.TitleText = Localization.GetString("Popup.GoToNextChapter.Title");
            popup.CaptionText = Localization.GetString("Popup.GoToNextChapter.Caption");
            popup.NegativeButtonText = Localization.GetString("UI.Button.No");
            popup.PositiveButtonText = Localization.GetString("UI.Button.Yes");

            nextChapterId = identifier + 1;

            popup.OnResponse += OnNextChapterRequested;

        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
            Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = -1;
            Singleton<GameManager>.Instance.PersistentData.currentChapterTraversedNodes = new int[0];
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
        }
    }

    /// <summary>
    /// A yes sets the chapter to previousChapterIdentifier plus one (2 gives 3) and restores every
    /// member's health ratio to 1. It then rebuilds StoryModeManager from that data and reloads
    /// this scene with StoryProgress as the initial screen, so Awake opens the progress screen. A
    /// no returns to chapter selection; the caller has already cleared and saved the chapter.
    /// </summary>
    private void OnNextChapterRequested(bool positiveResponse)
    {
        if (positiveResponse)
        {
            Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier =
                Singleton<GameManager>.Instance.PersistentData.previousChapterIdentifier + 1;
            for (int i = 0; i < Singleton<GameManager>.Instance.PersistentData.currentChapterTeam.memberHealthRatios.Length; i++)
            {
                Singleton<GameManager>.Instance.PersistentData.currentChapterTeam.memberHealthRatios[i] = 1.0f;
            }	
            // These changes are not saved here. PersistentData carries them into the reloaded
            // scene, and its Awake saves them.
            Singleton<GameManager>.Instance.StoryModeManager.InitializeStoryChapter(Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier);
            Singleton<GameManager>.Instance.StoryModeManager.InitializeTeamFromSaveData(Singleton<GameManager>.Instance.PersistentData.currentChapterTeam);
            Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.StoryProgress;
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterSelectionScreen>();
        }
    }

    /// <summary>
    /// Leaving the victory screen raises prestige by one and wipes the chapter pointers, chapter
    /// progress and collected story rewards, then saves. The next story run therefore starts with
    /// no chapter progress.
    /// </summary>
    private void StoryVictoryScreen_OnContinuePress()
    {
        Singleton<GameManager>.Instance.PersistentData.prestige++;
        Singleton<GameManager>.Instance.PersistentData.previousChapterIdentifier = -1;

        Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = -1;
        Singleton<GameManager>.Instance.PersistentData.currentChapterTraversedNodes = new int[0];
        Singleton<GameManager>.Instance.PersistentData.chapterProgresses = new PersistentStoryChapterProgress[0];
        Singleton<GameManager>.Instance.PersistentData.collectedStoryRewards = new int[0];

        PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
    }
    
    /// <summary>
    /// The back target depends on gameMode. Survival, Versus and Online return to the versus menu,
    /// Practice returns to the gym, and any other mode, Story included, returns to MainScreen.
    /// </summary>
    private void CharacterPickScreen_OnBackButtonPressed()
    {
        if (Singleton<GameManager>.Instance.gameMode == PlayMode.Survival ||
            Singleton<GameManager>.Instance.gameMode == PlayMode.Versus ||
            Singleton<GameManager>.Instance.gameMode == PlayMode.Online)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<VersusMenuScreen>();
        }
        else if (Singleton<GameManager>.Instance.gameMode == PlayMode.Practice)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Practice requests a fight at once against a random foe, with no stage pick. Other modes
    /// store the pick and move to stage selection, which makes the request. ScreenManager stops
    /// taking input until the fight manager reports back.
    /// </summary>
    private void CharacterPickScreen_OnContinueButtonPressed(int characterId)
    {
        if (Singleton<GameManager>.Instance.gameMode == PlayMode.Practice)
        {
            Singleton<ScreenManager>.Instance.Interactable = false;

            int playerCharacter = characterId;
            // Unity's integer Random.Range excludes its maximum, so the foe index runs from 0 to
            // CharacterCount - 1. Nothing prevents it from matching the player's character.
            int foeCharacter = Random.Range(0, Singleton<GameManager>.Instance.CharacterManager.CharacterCount);
            int stage = 0;
            // The loop has no break, so the last stage whose name contains "infinity", ignoring
            // case, wins. The stage stays 0 if none matches. Example: identifiers 0, 3 and 5, with
            // matches at 3 and 5, give stage 5.
            foreach (int stageId in Singleton<GameManager>.Instance.StageManager.StageIdentifiers)
            {
                GameStage gs = Singleton<GameManager>.Instance.StageManager.GetGameStage(stageId);
                if (gs.Name.ContainsIgnoreCase("infinity"))
                {
                    stage = stageId;
                }
            }

            Singleton<GameManager>.Instance.FightManager.RequestFight(playerCharacter, foeCharacter, stage);
        }
        else
        {
            selectedCharacterForPlayer1 = characterId;
            Singleton<ScreenManager>.Instance.SwitchToScreen<StagePickScreen>();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// In Story mode, going back sets currentChapterIdentifier to -1, undoing what
    /// OnStoryChapterSelectionScreen_ContinueConfirmed set. Choosing that chapter again is then
    /// treated as new and leads back here instead of resuming.
    /// </summary>
    private void OnTeamScreenBackButtonPressed()
    {
        if (Singleton<GameManager>.Instance.gameMode == PlayMode.Survival)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<VersusMenuScreen>();
        }
        else if (Singleton<GameManager>.Instance.gameMode == PlayMode.Story)
        {
            Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = -1;
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterSelectionScreen>();
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Story mode builds StoryModeManager's team from the picked identifiers and stores its
    /// persistent form as currentChapterTeam before showing the progress screen. Survival
    /// initializes its manager and requests a fight, which is answered by the survival success or
    /// fail events. Any other mode only plays the sound.
    /// </summary>
    private void OnTeamScreenContinueButtonPressed(IEnumerable<int> characterTeam)
    {
        if (Singleton<GameManager>.Instance.gameMode == PlayMode.Story)
        {
            PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;

            Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.InitializeMembers(characterTeam);
            persistentData.currentChapterTeam =
                Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterProgressScreen>();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>()
                .UpdateFromStoryModeManager();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>().ResetSelectionStatus();
        }

        if (Singleton<GameManager>.Instance.gameMode == PlayMode.Survival)
        {
            Singleton<GameManager>.Instance.SurvivalModeManager.Initialize(characterTeam);
            Singleton<GameManager>.Instance.SurvivalModeManager.RequestFight();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    private void StagePickScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Uses the character stored in selectedCharacterForPlayer1 by the character pick handler and a
    /// random foe. The foe's level is the player character's level plus whatever
    /// RandomUtil.NextInRange returns for these arguments.
    /// </summary>
    private void StagePickScreen_OnContinueButtonPressed(int stageIdentifier)
    {
        Singleton<ScreenManager>.Instance.Interactable = false;
        int playerCharacter = selectedCharacterForPlayer1;
        int foeCharacter = Random.Range(0, Singleton<GameManager>.Instance.CharacterManager.CharacterCount);
        int playerLevel = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(playerCharacter).Level;
        Singleton<GameManager>.Instance.FightManager.SetFoeCustomLevel(
            playerLevel + RandomUtil.NextInRange(0, 0, 0, 1, 1));
        Singleton<GameManager>.Instance.FightManager.RequestFight(playerCharacter, foeCharacter, stageIdentifier);

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    private void ShopScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToPreviousScreen();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Each rewarded video passes a key that AdsManager_OnRewardFromVideoReceived matches, ignoring
    /// case, when the reward arrives. The keys must stay spelled the same in both places, or the
    /// reward is silently dropped.
    /// </summary>
    private void ShopScreen_OnVideoForEnergyRequested()
    {
        PriledexUnit.Ads.ShowRewardedVideo("energy");
    }

    private void ShopScreen_OnVideoForGemsRequested()
    {
        PriledexUnit.Ads.ShowRewardedVideo("gems");
    }

    private void ShopScreen_OnVideoForPuRequested()
    {
        PriledexUnit.Ads.ShowRewardedVideo("mm_puCapsule");
    }

    private void ShopScreen_OnVideoForHealthRequested()
    {
        PriledexUnit.Ads.ShowRewardedVideo("mm_healthcapsule");
    }

    /// <summary>
    /// Settings are saved only when the popup is accepted.
    /// </summary>
    private void OnSettingsButtonPressed()
    {
        var popup = Singleton<PopupManager>.Instance.ShowPopup<SettingsPopup>();
        popup.OnPopupAccept += () =>
        {
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
        };

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void OnShopButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<ShopScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// All three success events load the same UFEPreloader scene. The three failure events ignore
    /// the message and only make ScreenManager interactable again, undoing the lock set before the
    /// request.
    /// </summary>
    private void OnFightPreparationReadied()
    {
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnFightPreparationFailed(string message)
    {
        Singleton<ScreenManager>.Instance.Interactable = true;
    }

    private void OnSurvivalFightRequestSucceded()
    {
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnSurvivalFightRequestFailed(string message)
    {
        Singleton<ScreenManager>.Instance.Interactable = true;
    }

    private void OnStoryFightRequestSucceded()
    {
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnStoryFightRequestFailed(string message)
    {
        Singleton<ScreenManager>.Instance.Interactable = true;
    }

    /// <summary>
    /// Energy recharges by 2 through RechargeEnergy, gems add 100, and each capsule key adds 1 to
    /// its counter. Each branch saves and refreshes the upper bar so the new totals show at once.
    /// Any other key does nothing.
    /// </summary>
    private void AdsManager_OnRewardFromVideoReceived(string rewardIdentifier)
    {
        if (rewardIdentifier.EqualsIgnoreCase("energy"))
        {
            Singleton<GameManager>.Instance.PersistentData.RechargeEnergy(2);
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
        else if (rewardIdentifier.EqualsIgnoreCase("gems"))
        {
            Singleton<GameManager>.Instance.PersistentData.gems += 100;
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
        else if (rewardIdentifier.EqualsIgnoreCase("mm_puCapsule"))
        {
            Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules += 1;
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
        else if (rewardIdentifier.EqualsIgnoreCase("mm_healthcapsule"))
        {
            Singleton<GameManager>.Instance.PersistentData.lifeCapsules += 1;
            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
    }

    /// <summary>
    /// Shows one LevelUpPopup per promoted character and waits frame by frame until the current
    /// popup reference reads as null before showing the next; for a Unity object that happens once
    /// it is destroyed. The level-5 achievement is unlocked only while the flag at index 1 of
    /// achievements is false, and that flag is then set. Everything is saved after the last popup.
    /// </summary>
    private IEnumerator StartShowingLeveledUpCharacters(IList<int> leveledUpCharacters)
    {
        foreach (int leveledUpCharacterIdentifier in leveledUpCharacters)
        {
            LevelUpPopup popup = Singleton<PopupManager>.Instance.ShowPopup<LevelUpPopup>();
            popup.CharacterPortrait =
                Singleton<GameManager>.Instance.CharacterManager.GetCharacter(leveledUpCharacterIdentifier).Portrait;
            string characterName =
                Singleton<GameManager>.Instance.CharacterManager.GetCharacter(leveledUpCharacterIdentifier).Name;
            int level = Singleton<GameManager>.Instance.PersistentData.GetCharacterData(leveledUpCharacterIdentifier)
                .level;
            popup.LevelText = Localization.GetStringFormatted(Localization.CurrentLanguage, "Popup.LevelUp.Title",
                characterName, level);
            popup.LevelDisplay = level;

            if (level == 5 && !Singleton<GameManager>.Instance.PersistentData.achievements[1])
            {
                PriledexUnit.Achievements.Current.UnlockAchievement("ACHIEVEMENT_ID_LEVEL5");
                Singleton<GameManager>.Instance.PersistentData.achievements[1] = true;
            }

            while (popup != null)
            {
                yield return null;
            }
        }

        PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
    }

    /// <summary>
    /// Every 4 real seconds, if a character is training, asks TimeManager for the time and checks
    /// the remaining training time. WaitForSecondsRealtime ignores Time.timeScale. Only a strictly
    /// negative remainder counts as done, so a session finishes at the first poll after its end
    /// time.
    /// </summary>
    private IEnumerator StartCheckingTrainedCharacter()
    {
        while (true)
        {
            if (Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
            {
                Singleton<GameManager>.Instance.TimeManager.RequestTimeWithCallback((TimeManagerResult currentTime) =>
                {
                    TimeSpan remainingTime = Singleton<GameManager>.Instance.PersistentData.RemainingTrainingTime(currentTime.AsDateTime);
                    if (remainingTime < TimeSpan.Zero)
                    {
                        // The identifier is copied and reset to -1 before the 1000 experience
                        // points are added, so later polls see no training. OnShow refreshes the
                        // gym. When the message closes, ManageLevelUps shows any promotion and the
                        // data is saved.
                        int trainingCharacterIdentifier = Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier;
                        Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier = -1;
                        Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(trainingCharacterIdentifier, 1000);

                        Singleton<ScreenManager>.Instance.GetScreenOfType<GymScreen>().OnShow();
                        MessageBoxPopup mbp = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
                        mbp.TitleText = Localization.GetString("Popup.TrainingComplete.Title");
                        mbp.CaptionText = Localization.GetStringFormatted(Localization.CurrentLanguage, "Popup.TrainingComplete.Caption", Singleton<GameManager>.Instance.CharacterManager.GetCharacter(trainingCharacterIdentifier).Name);
                        mbp.ButtonText = Localization.GetString("UI.Button.Continue");
                        mbp.OnPopupClose += () =>
                        {
                            ManageLevelUps();
                            PriledexUnit.Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
                        };
                    }
                });
            }
            yield return new WaitForSecondsRealtime(4);
        }
    }

    #endregion
}
