/*
 * Exercises settings and start-up services: choosing cloud or device storage on first start, the
 * settings toggles and language, connecting to the cloud save, the cheats panel, the rating prompt
 * and the internet check. Network loss is simulated by setting Application.internetReachability
 * through Do, and saves are read as files under session.DataPath, save.json on the device and
 * cloud-save.json for the cloud. Connect opens settings, starts the connection and waits 2 for
 * sign-in to settle.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    static string Connect(GameSession session) =>
        session.Do("UpperBarDecoration.SettingsButtonAction", "SettingsPopup.Connect", "wait 2");

    [Fact]
    public void CloudChosenAtFirstStartWaitsForSignInAndIsKept()
    {
        using var session = new GameSession();
        string waiting = session.Do("IdentityModePopup.CloudModeButtonAction");
        Assert.Contains("popup WaitingPopup: caption: Connecting...", waiting);
        // While sign-in is pending the main menu scene is not loaded.
        Assert.DoesNotContain("scene MainMenu", waiting);
        string menu = session.Do("wait 2");
        Assert.Contains("screen SplashScreen", menu);
        Assert.DoesNotContain("popup WaitingPopup", menu);
        string restart = session.Restart();
        Assert.DoesNotContain("IdentityModePopup", restart);
        // The cloud choice is remembered, so a restart skips the popup and signs in straight away.
        Assert.Contains("GooglePlay: signing in", restart);
    }

    [Fact]
    public void CloudSignInFailingAtStartFallsBackToTheDeviceSaveAndAsksAgain()
    {
        using var session = new GameSession();
        // With the network down the cloud choice still reaches the splash, but the progress is
        // written to the device file.
        Assert.Contains("screen SplashScreen", session.Do("Application.internetReachability NotReachable", "IdentityModePopup.CloudModeButtonAction", "wait 2"));
        Assert.True(File.Exists(Path.Combine(session.DataPath, "save.json")));
        // The failed cloud choice is not kept, so the next start asks again.
        Assert.Contains("popup IdentityModePopup", session.Restart());
    }

    [Fact]
    public void SettingsMuteSwitchEffectsAndLanguageAndAcceptSaves()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        session.Do("MainScreen.CollectionButtonAction", "CharacterButton[0].CharacterButtonAction", "UpperBarDecoration.SettingsButtonAction",
            "SettingsPopup.musicToggle", "SettingsPopup.soundToggle");
        Assert.True(Singleton<AudioManager>.Instance.MusicMuted && Singleton<AudioManager>.Instance.EffectSoundMuted);
        // Both mutes also drive the fight engine's volumes to zero.
        Assert.Equal((0f, 0f), (UFE.config.musicVolume, UFE.config.soundfxVolume));
        Assert.Contains("camera effects off", session.Do("SettingsPopup.effectsToggle"));
        string spanish = session.Do("SettingsPopup.SwitchLanguage");
        Assert.Contains("buttonConnectText: Conectar | languageIcon: UI/Spanish", spanish);
        Assert.Contains("levelInfoText: Nivel 1", spanish);
        // Sound is muted, so accepting and going back play nothing.
        Assert.DoesNotContain("♪", session.Do("SettingsPopup.acceptButton", "CollectionScreen.BackButtonAction"));
        PersistentData save = session.Save;
        Assert.Equal((false, false, false, "es"), (save.musicOn, save.soundOn, save.effectsOn, save.language));
    }

    [Fact]
    public void ConnectUploadsToAnEmptyCloudAndReadsConnected()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        string connected = Connect(session);
        Assert.Contains("buttonConnectText: Connected", connected);
        Assert.Contains("[buttonConnect off]", connected);
        Assert.True(File.Exists(Path.Combine(session.DataPath, "cloud-save.json")));
        Assert.Contains("GooglePlay: signing in", session.Restart());
    }

    [Fact]
    public void ConnectTakesTheCloudProgressOnlyWhenItIsWorthMore()
    {
        // Each pair is (local gems, cloud gems); both must end at 500, so cloud 500 beats local 0
        // while cloud 100 loses to local 500.
        foreach ((int local, int cloud) in new[] { (0, 500), (500, 100) })
        {
            using var session = new GameSession();
            session.ToMainScreen();
            session.Game.PersistentData.gems = local;
            // The stored save, with its gems set to the cloud value, is written as the cloud file
            // before connecting.
            PersistentData data = session.Save;
            data.gems = cloud;
            File.WriteAllText(Path.Combine(session.DataPath, "cloud-save.json"), JsonUtility.ToJson(data));
            Connect(session);
            session.Do("SettingsPopup.acceptButton");
            session.Restart();
            // After the restart the loaded progress is whichever side the connect kept.
            Assert.Contains("gemsText: 500", session.Do("wait 2", "SplashScreen.TapButtonAction"));
        }
    }

    [Fact]
    public void ConnectLosingTheNetworkShowsTheConnectionError()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        // The network is cut after Connect is pressed but before the wait, so the attempt fails
        // midway.
        string failed = session.Do("UpperBarDecoration.SettingsButtonAction", "SettingsPopup.Connect", "Application.internetReachability NotReachable", "wait 2");
        Assert.Contains("popup MessageBoxPopup: title: Connection error", failed);
    }

    [Fact]
    public void SettingsOpensTheCheatsPanel()
    {
        using var session = new GameSession();
        session.ToMainScreen();
        Assert.DoesNotContain("panel CheatController", session.Do("UpperBarDecoration.SettingsButtonAction"));
        Assert.Contains("panel CheatController shown", session.Do("SettingsPopup.SearchAndOpenCheatsPanel"));
    }

    [Fact]
    public void RatePromptOpensTheStoreOnlyForFourStarsOrMoreAndNeverReturns()
    {
        using var session = new GameSession();
        // Waiting 300 before tapping the splash lets the rating prompt appear.
        session.Do("IdentityModePopup.LocalModeButtonAction", "wait 300");
        Assert.Contains("popup RateMePopup", session.Do("SplashScreen.TapButtonAction"));
        Assert.Contains("Star3: UI/StarOn | Star4: UI/StarOff | Star5: UI/StarOff", session.Do("RateMePopup.SetActiveStarCount 3"));
        // Three stars closes the prompt without opening the store.
        Assert.DoesNotContain("OpenURL", session.Do("RateMePopup.acceptButton"));
        session.Restart();
        // Once answered, the prompt does not return even after the same wait.
        Assert.DoesNotContain("popup RateMePopup", session.Do("wait 300", "SplashScreen.TapButtonAction"));
        // Resetting RateMeShown and setting DoRate in PlayerPrefs re-arms the prompt, which then
        // shows on the return to the main screen.
        session.Do("PlayerPrefs.SetInt RateMeShown 0", "PlayerPrefs.SetInt DoRate 1", "MainScreen.VersusModeButtonAction", "VersusMenuScreen.BackButtonAction", "RateMePopup.SetActiveStarCount 4");
        Assert.Contains("Application.OpenURL: market://", session.Do("RateMePopup.acceptButton"));
        session.Restart();
        // Answering with four stars also ends the prompt for good.
        Assert.DoesNotContain("popup RateMePopup", session.Do("SplashScreen.TapButtonAction"));
    }

    [Fact]
    public void InternetCheckAfterTwoHundredSecondsStaysOpenUntilTheNetworkIsBack()
    {
        using var session = new GameSession();
        // Local storage is chosen after the 200 wait with no network, which raises the check
        // popup.
        Assert.Contains("popup InternetCheckPopup", session.Do("wait 200", "Application.internetReachability NotReachable", "IdentityModePopup.LocalModeButtonAction"));
        // Retry keeps the popup while the network is still down.
        Assert.Contains("popup InternetCheckPopup", session.Do("InternetCheckPopup.RetryButtonAction"));
        session.Do("Application.internetReachability ReachableViaLocalAreaNetwork");
        Assert.DoesNotContain("popup InternetCheckPopup", session.Do("InternetCheckPopup.RetryButtonAction"));
    }
}
