// The player's part of Unity: it builds each scene of the game in code when the scene is loaded.
using System;
using System.Collections.Generic;
using System.Reflection;
using cakeslice;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Each type becomes an inactive child of ScreenManager with an Animator, in this order.
    /// </summary>
    static readonly Type[] menuScreens =
    {
        typeof(SplashScreen), typeof(MainScreen), typeof(VersusMenuScreen), typeof(CharacterPickScreen), typeof(TeamPickScreen),
        typeof(StagePickScreen), typeof(StoryChapterSelectionScreen), typeof(StoryChapterProgressScreen), typeof(StoryVictoryScreen),
        typeof(CollectionScreen), typeof(GymScreen), typeof(CharacterTrainScreen), typeof(ShopScreen)
    };

    /// <summary>
    /// Prints a header, builds the roots for the named scene inactive and activates them at the
    /// end; an unknown scene gets only its message and no roots.
    /// </summary>
    public static void Build(string scene)
    {
        Console.WriteLine($"== scene {scene} ==");
        var roots = new List<GameObject>();
        switch (scene)
        {
            case "Preloader":
                roots.Add(Root("Preloader", typeof(Preloader)));
                break;
            case "MainMenu":
                BuildMainMenu(roots);
                break;
            case "UFEPreloader":
                // The fight scene gets a camera, a canvas, the round banner that Print reads by
                // its Image alpha, and the UFE object.
                roots.Add(Camera());
                roots.Add(Root("CF2-Canvas"));
                roots.Add(Root("RoundBanner", typeof(Image), typeof(RoundsFadeOff)));
                roots.Add(Root("UFE", typeof(UFE)));
                break;
            default:
                Console.WriteLine($"The {scene} scene is not part of this code: online play starts there.");
                break;
        }
        // Unity builds a whole scene before it wakes it; the menu's scene manager wakes last.
        foreach (GameObject root in roots)
        {
            Resources.FillBlanks(root);
        }
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    static void BuildMainMenu(List<GameObject> roots)
    {
        roots.Add(Camera());
        roots.Add(Root("Lights", tag: "Lights"));
        roots.Add(Root("CharacterHolder", tag: "Respawn"));
        // The CanvasGroup comes with CheatController, which requires one; alpha zero with neither
        // interactable nor raycast blocking keeps the panel out of Print and refused by IsUsable.
        GameObject cheats = Root("CheatsPanel", new[] { typeof(CheatController) }, "CheatsPanel");
        CanvasGroup cheatsGroup = cheats.GetComponent<CanvasGroup>();
        cheatsGroup.alpha = 0f;
        cheatsGroup.interactable = cheatsGroup.blocksRaycasts = false;
        roots.Add(cheats);

        GameObject screenManager = Root("ScreenManager", typeof(ScreenManager));
        roots.Add(screenManager);
        // Prefabs are loaded once and offered to every screen; Set skips a screen that lacks the
        // field.
        var characterButton = Resources.Load<CharacterButton>("UI/CharacterButton");
        var labeledButton = Resources.Load<Button>("UI/LabeledButton");
        foreach (Type screenType in menuScreens)
        {
            GameObject screen = Child(screenManager, screenType.Name, typeof(Animator), screenType);
            screen.SetActive(false);
            Component component = screen.GetComponent(screenType);
            Set(component, "characterSelectionButtonPrefab", characterButton);
            Set(component, "stageButtonPrefab", labeledButton);
            Set(component, "chapterButtonPrefab", labeledButton);
            Set(component, "combatButtonPrefab", Resources.Load<StoryCombatButton>("UI/StoryCombatButton"));
            foreach (string display in new[] { "selectedCharacterDisplay", "trainingCharacterDisplay" })
            {
                // Only screens that declare the private field get a display; marking it
                // non-responsive keeps its taps from raising OnPointerUp and makes Print describe
                // it as a display.
                if (component.GetType().GetField(display, BindingFlags.NonPublic | BindingFlags.Instance) != null)
                {
                    CharacterButton displayButton = Child(screen, display, typeof(CharacterButton)).GetComponent<CharacterButton>();
                    displayButton.IsResponsive = false;
                    Set(component, display, displayButton);
                }
            }
        }
        // The buttons that the game turns off or hides are bound to their actions, as the scene file binds them.
        MainScreen mainScreen = screenManager.GetComponentInChildren<MainScreen>(true);
        Bind(mainScreen, "dailyRewardButton", "DailyRewardButtonAction");
        Bind(screenManager.GetComponentInChildren<CollectionScreen>(true), "unlockButton", "UnlockButtonAction");
        Bind(screenManager.GetComponentInChildren<GymScreen>(true), "fastForwardButton", "GymMenuItemClick", "2");
        // Five Star children give the prestige counter a range of 0 to 5 for SetEnabledChildCount.
        GameObject prestige = Child(mainScreen.gameObject, "prestigeDisplay", typeof(ChildEnabler));
        for (int i = 0; i < 5; i++)
        {
            Child(prestige, "Star");
        }
        Set(mainScreen, "prestigeDisplay", prestige.GetComponent<ChildEnabler>());
        // The team panel gets three portraits, Member0 to Member2, handed to it as a list.
        GameObject teamPanel = Child(screenManager.GetComponentInChildren<StoryChapterProgressScreen>(true).gameObject, "teamPanel", typeof(TeamPanel));
        var portraits = new List<CharacterPortrait>();
        for (int i = 0; i < 3; i++)
        {
            portraits.Add(Child(teamPanel, "Member" + i, typeof(CharacterPortrait)).GetComponent<CharacterPortrait>());
        }
        Set(teamPanel.GetComponent<TeamPanel>(), "memberPortraits", portraits);
        Set(screenManager.GetComponentInChildren<StoryChapterProgressScreen>(true), "teamPanel", teamPanel.GetComponent<TeamPanel>());
        Child(screenManager, "UpperBar", typeof(Animator), typeof(UpperBarDecoration));

        GameObject sceneManager = Root("MainMenuSceneManager", typeof(MainMenuSceneManager));
        foreach (string clip in new[] { "uiBeep", "uiContinue", "uiBack", "menuMusic" })
        {
            // Clips load from Audio/ under the field's own name, such as Audio/uiBeep for uiBeep.
            Set(sceneManager.GetComponent<MainMenuSceneManager>(), clip, Resources.Load<AudioClip>("Audio/" + clip));
        }
        roots.Add(sceneManager);
    }

    static GameObject Camera()
    {
        // Effects is the camera's first child, which Print checks for camera effects.
        GameObject camera = Root("Main Camera", new[] { typeof(Camera), typeof(OutlineEffect) }, "MainCamera");
        Child(camera, "Effects");
        return camera;
    }

    static GameObject Root(string name, params Type[] components)
    {
        return Root(name, components, null);
    }

    static GameObject Root(string name, Type[] components = null, string tag = null)
    {
        var root = new GameObject(name);
        // Roots start inactive, so components are added and fields set before Build activates
        // them.
        root.SetActive(false);
        if (tag != null)
        {
            root.tag = tag;
        }
        foreach (Type component in components ?? Type.EmptyTypes)
        {
            root.AddComponent(component);
        }
        return root;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name);
        // False keeps the child's local position rather than its world position.
        child.transform.SetParent(parent.transform, false);
        foreach (Type component in components)
        {
            child.AddComponent(component);
        }
        return child;
    }

    static void Bind(Component screen, string field, string method, string argument = null)
    {
        GameObject button = Child(screen.gameObject, field, typeof(Button));
        // The persistent call names the screen's GameObject and method, with the argument that Act
        // compares against its joined words.
        button.GetComponent<Button>().onClick.persistentCalls.Add(new PersistentCall { target = screen.gameObject, methodName = method, argument = argument });
        // Passing the GameObject lets Set store its Button when the field is of Button type.
        Set(screen, field, button);
    }

    /// <summary>
    /// Sets a serialized field, as the scene file would, when the component has it.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        // Searches the class and then each base class, so private fields declared on a base are
        // found; the first match is set and a missing field is ignored.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (info != null)
            {
                // A GameObject given for a field of component type is replaced by that component,
                // so a Button field gets the holder's Button; any other value goes in as is.
                info.SetValue(target, value is GameObject holder && !info.FieldType.IsInstanceOfType(holder) ? holder.GetComponent(info.FieldType) : value);
                return;
            }
        }
    }

    public static object Get(object target, string field)
    {
        // Same search as Set; null when no class in the chain declares the field.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (info != null)
            {
                return info.GetValue(target);
            }
        }
        return null;
    }
}
