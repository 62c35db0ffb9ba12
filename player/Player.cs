// The start: a console program that plays Unity's part. It loads the first scene, then takes one
// action a line from standard input as a person's taps, runs one second of game time after each,
// and prints what a person would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
    /// <summary>
    /// Lines are read until input ends or a line reads quit once trimmed; every other line goes to
    /// Perform, and Engine.Quit runs only after the loop.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Perform(line);
        }
        Engine.Quit();
    }

    /// <summary>
    /// Scenes.Build is handed to Engine before the first LoadScene, and one second of game time
    /// runs before the first Print.
    /// </summary>
    public static void Start()
    {
        Engine.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene("Preloader");
        Engine.Run(1f);
        Print();
    }

    /// <summary>
    /// One action: `Type.Method args`, `Type.field` (clicks that Button), `Type[i]....`, `wait N`.
    /// </summary>
    public static void Perform(string line)
    {
        line = line.Trim();
        // Blank and # lines return before the echo, so they print nothing and run no game time.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + line);
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Any failure, a bad number or a missing word included, is printed after !, and the second
        // of game time and the Print below still run.
        try
        {
            if (words[0] == "wait")
            {
                // One second is taken off because every action is followed by one more second
                // below: wait 3 runs 2 seconds here and 1 after, 3 in all.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture) - 1f);
            }
            else
            {
                Act(words[0], words.Skip(1).ToArray());
            }
        }
        catch (Exception e)
        {
            // Reflection wraps an exception from the invoked game method in
            // TargetInvocationException, so the inner one is shown to print the game's own
            // message.
            Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        Engine.Run(1f);
        Print();
    }

    static void Act(string target, string[] args)
    {
        // The member is what follows the last dot; a target with no dot makes Substring throw, and
        // Perform prints that.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), memberName = target.Substring(dot + 1);
        int index = 0;
        if (typeName.EndsWith("]"))
        {
            int bracket = typeName.IndexOf('[');
            // For StoryCombatButton[2] the bracket is at 17 and the length is 20, so one character
            // from 18 is read: index 2, type StoryCombatButton.
            index = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
            typeName = typeName.Substring(0, bracket);
        }
        // Types are found by simple name in the game's assembly and UFE's; the first match wins.
        Type type = new[] { typeof(GameManager).Assembly, typeof(UFE).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == typeName) ?? throw new Exception("There is no " + typeName + ".");
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        // Only public methods with exactly as many parameters as words given qualify, and a method
        // wins over a property of the same name.
        MethodInfo method = type.GetMethods(all).FirstOrDefault(m => m.Name == memberName && m.IsPublic && m.GetParameters().Length == args.Length);
        PropertyInfo property = type.GetProperty(memberName, all);
        object instance = null;
        // An instance is needed unless the method, or with no method the property's public setter,
        // is static; fields and buttons always need one.
        if (!(method?.IsStatic ?? property?.GetSetMethod()?.IsStatic ?? false))
        {
            // The index counts only open components, so closed ones do not shift it.
            List<Component> open = Open(type).ToList();
            if (index >= open.Count)
            {
                throw new Exception($"No {typeName} is open" + (index > 0 ? $" at {index}." : "."));
            }
            instance = open[index];
            // An open popup blocks input beneath it: only the topmost takes taps.
            Component topmost = Open(typeof(Popup)).LastOrDefault();
            // With a popup open, a target outside the last open popup is refused even when usable,
            // so MainScreen buttons cannot be pressed behind a popup.
            if (!IsUsable(open[index]) || topmost != null && open[index].GetComponentInParent<Popup>() != topmost)
            {
                throw new Exception(target + " cannot be used now.");
            }
        }
        // A field clicks the Button that it holds, or that the object it holds carries.
        object control = instance == null ? null : Scenes.Get(instance, memberName);
        // A GameObject field is swapped for its Button; one without a Button stays a GameObject
        // and ends in the last branch's message.
        control = (control as GameObject)?.GetComponent<Button>() ?? control;
        if (method != null)
        {
            // A method that the data binds to buttons can be called only through one of them that is on.
            Button[] bound = (instance as Component)?.GetComponentsInChildren<Button>(true)
                .Where(b => b.onClick.persistentCalls.Any(p => p.methodName == memberName && (p.argument == null || p.argument == string.Join(" ", args)))).ToArray();
            // A method bound to no button can be called directly; a static method has no instance,
            // so bound is null and this check passes.
            if (bound?.Length > 0 && !bound.Any(IsUsable))
            {
                throw new Exception(memberName + " cannot be used now.");
            }
            method.Invoke(instance, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
        }
        else if (property != null && args.Length == 1)
        {
            property.SetValue(instance, Convert(args[0], property.PropertyType));
        }
        else if (control is Button button)
        {
            if (!IsUsable(button))
            {
                throw new Exception(memberName + " cannot be used now.");
            }
            button.onClick.Invoke();
        }
        else if (control is Toggle toggle && IsUsable(toggle))
        {
            // A toggle tap flips its state; a toggle that cannot be used falls to the last
            // branch's message.
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            throw new Exception($"{typeName} has no {memberName} that takes {args.Length} values.");
        }
    }

    static object Convert(string value, Type type)
    {
        // Enums parse by name without regard to case; everything else goes through ChangeType with
        // the invariant culture, so 0.5 reads the same in every locale.
        return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The live components of a type that a person can reach, in the order of the scene.
    /// </summary>
    static IEnumerable<Component> Open(Type type)
    {
        return Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null)
            .SelectMany(g => g.GetComponentsInChildren(type)).Where(IsOpen);
    }

    /// <summary>
    /// On a screen or decoration that is shown, or in a popup that is not closing; not a display.
    /// </summary>
    static bool IsOpen(Component component)
    {
        // Each component on the object and its parents is checked: a screen or decoration needs
        // its Animator's Shown flag, a popup an interactable CanvasGroup, anything else passes; so
        // a button inside a hidden screen is not open.
        return component.GetComponentsInParent<Component>().All(c => c is BaseScreen || c is BaseDecoration
            ? c.GetComponent<Animator>().GetBool("Shown") : !(c is Popup) || c.GetComponent<CanvasGroup>().interactable)
            && !(component is CharacterButton button && !button.IsResponsive);
    }

    /// <summary>
    /// Active, inside no group that blocks input, and not on a button that is off.
    /// </summary>
    static bool IsUsable(Component component)
    {
        Selectable selectable = component.GetComponent<Selectable>();
        // A CanvasGroup that is interactable but lets raycasts through still blocks, so the cheats
        // panel, built with both off, refuses everything under it.
        return component.gameObject.activeInHierarchy && (selectable == null || selectable.interactable)
            && component.GetComponentsInParent<CanvasGroup>().All(g => g.interactable && g.blocksRaycasts);
    }

    public static void Print()
    {
        // Output follows a fixed order: screens, decorations, popups, then the cheats panel, round
        // banner, models, camera and lights, and the character buttons last.
        foreach (BaseScreen screen in Open(typeof(BaseScreen)))
        {
            Describe("screen", screen);
        }
        foreach (BaseDecoration decoration in Open(typeof(BaseDecoration)))
        {
            Describe("decoration", decoration);
        }
        foreach (Popup popup in Open(typeof(Popup)))
        {
            Describe("popup", popup);
        }
        // The panel counts as shown only when its CanvasGroup alpha is above zero; Scenes builds
        // it at zero.
        foreach (Component component in Open(typeof(CheatController)).Where(c => c.GetComponent<CanvasGroup>().alpha > 0f))
        {
            Console.WriteLine("panel CheatController shown");
        }
        foreach (RoundsFadeOff banner in Open(typeof(RoundsFadeOff)).Where(b => b.GetComponent<Image>().color.a > 0f))
        {
            Console.WriteLine($"round banner alpha {banner.GetComponent<Image>().color.a:0.00}");
        }
        // A Respawn-tagged holder with children shows its first child as the model, with the
        // shader of its first material, empty when it has no skinned mesh.
        foreach (GameObject holder in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.CompareTag("Respawn") && g.transform.childCount > 0))
        {
            Transform model = holder.transform.GetChild(0);
            Console.WriteLine($"model {model.name} ({model.GetComponentInChildren<SkinnedMeshRenderer>()?.materials[0].shader?.name})");
        }
        // The camera's first child is the Effects object Scenes adds; either it being inactive or
        // the outline effect being disabled prints the line, and with no main camera nothing
        // prints.
        if (Camera.main != null && (!Camera.main.transform.GetChild(0).gameObject.activeSelf || !Camera.main.GetComponent<cakeslice.OutlineEffect>().enabled))
        {
            Console.WriteLine("camera effects off");
        }
        if (Resources.FindObjectsOfTypeAll<GameObject>().Any(g => g.CompareTag("Lights") && !g.activeSelf))
        {
            Console.WriteLine("lights off");
        }
        List<Component> buttons = Open(typeof(CharacterButton)).ToList();
        if (buttons.Count > 0)
        {
            // The [i] here matches CharacterButton[i] in Act, since both come from Open in the
            // same order; a black tint marks a silhouette.
            Console.WriteLine("character buttons: " + string.Join(", ", buttons.Cast<CharacterButton>().Select((b, i) =>
                $"[{i}] {Portrait(b)}" + (b.CharacterColor == Color.black ? " (silhouette)" : ""))));
        }
    }

    /// <summary>
    /// A screen, decoration or popup: its texts, portraits, map nodes, counters and buttons.
    /// </summary>
    static void Describe(string kind, Component shown)
    {
        var parts = new List<string>();
        foreach (TextMeshProUGUI text in shown.GetComponentsInChildren<TextMeshProUGUI>())
        {
            // Empty texts and those inside a character button are left out; Portrait reports a
            // button's level text.
            if (text.text.Length > 0 && text.GetComponentInParent<CharacterButton>() == null)
            {
                parts.Add($"{text.name}: {text.text.Replace("\n", " / ")}");
            }
        }
        // Non-responsive buttons are displays that Open leaves out of the character button list,
        // so they are reported here.
        foreach (CharacterButton display in shown.GetComponentsInChildren<CharacterButton>().Where(b => !b.IsResponsive))
        {
            parts.Add($"{display.name} {Portrait(display)}");
        }
        foreach (Image image in shown.GetComponentsInChildren<Image>())
        {
            // Images inside buttons, portraits and nodes are skipped because Portrait and the
            // entries below describe them.
            if (image.sprite != null && image.GetComponentInParent<CharacterButton>() == null && image.GetComponentInParent<CharacterPortrait>() == null
                && image.GetComponentInParent<StoryCombatButton>() == null)
            {
                parts.Add($"{image.name}: {image.sprite.name}");
            }
        }
        foreach (CharacterPortrait portrait in shown.GetComponentsInChildren<CharacterPortrait>())
        {
            parts.Add($"portrait {portrait.CharacterSprite?.name} {portrait.HealthRatio:P0}" + (portrait.CrossedOut ? " crossed out" : ""));
        }
        int nodeIndex = 0;
        foreach (StoryCombatButton node in shown.GetComponentsInChildren<StoryCombatButton>())
        {
            // Nodes are numbered from 0 in hierarchy order; traversed takes precedence over
            // locked, and final marks a node whose parent is FinalBattleNode.
            parts.Add($"[{nodeIndex++}] node {node.Identifier} vs {node.Portrait?.name}" + (node.transform.parent.name == "FinalBattleNode" ? " final" : "")
                + (node.CrossedOut ? " traversed" : node.Interactable ? "" : " locked") + (node.Selected ? " selected" : ""));
        }
        foreach (ChildEnabler counter in shown.GetComponentsInChildren<ChildEnabler>())
        {
            // Counts the active children: with five stars and SetEnabledChildCount(3) this reads
            // prestigeDisplay 3.
            parts.Add($"{counter.name} {counter.transform.Cast<Transform>().Count(c => c.gameObject.activeSelf)}");
        }
        foreach (FieldInfo field in AllFields(shown.GetType()))
        {
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
            {
                continue;
            }
            object value = field.GetValue(shown);
            GameObject control = (value as Component)?.gameObject ?? value as GameObject;
            // Lists active controls other than the shown object itself by field name, the name Act
            // takes after the dot.
            if (control != null && control != shown.gameObject && (value is GameObject || value is Selectable || value is CanvasGroup) && control.activeInHierarchy)
            {
                // Off marks a non-interactable Selectable or a CanvasGroup that lets raycasts
                // through, so a disabled acceptButton prints as [acceptButton off]; toggles add
                // their state.
                bool off = value is Selectable selectable && !selectable.interactable || value is CanvasGroup group && !group.blocksRaycasts;
                parts.Add($"[{field.Name}{(off ? " off" : "")}{(value is Toggle toggle ? (toggle.isOn ? ": on" : ": off") : "")}]");
            }
        }
        Console.WriteLine($"{kind} {shown.GetType().Name}" + (parts.Count > 0 ? ": " + string.Join(" | ", parts) : ""));
    }

    static string Portrait(CharacterButton button)
    {
        // levelText is private, so it is read by reflection; the name falls back from the linked
        // character to the sprite name to -, and an empty level adds nothing.
        string level = ((TextMeshProUGUI)Scenes.Get(button, "levelText")).text;
        return (button.LinkedCharacter?.Name ?? button.CharacterSprite?.name ?? "-") + (level.Length > 0 ? " Lv " + level : "");
    }

    static IEnumerable<FieldInfo> AllFields(Type type)
    {
        // DeclaredOnly on each class up to MonoBehaviour picks up private fields of base classes,
        // which GetFields on the derived type alone would not return, and lists each field once.
        for (; type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                yield return field;
            }
        }
    }
}
