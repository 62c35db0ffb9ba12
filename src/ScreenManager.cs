using UnityEngine;

/// <summary>
/// Switches between the menu screens, which are its children, and shows the decorations (also
/// children) that are visible on the current screen.
/// </summary>
public class ScreenManager : Singleton<ScreenManager>
{
    private BaseScreen currentScreen;
    private BaseScreen previousScreen;

    /// <summary>
    /// Turns input on or off for every screen and decoration at once.
    /// </summary>
    public bool Interactable
    {
        set
        {
            foreach (BaseScreen screen in GetComponentsInChildren<BaseScreen>(true))
            {
                screen.Interactable = value;
            }
            foreach (BaseDecoration decoration in GetComponentsInChildren<BaseDecoration>(true))
            {
                decoration.Interactable = value;
            }
        }
    }

    public T GetScreenOfType<T>() where T : BaseScreen
    {
        return GetComponentInChildren<T>(true);
    }

    public T GetDecorationOfType<T>() where T : BaseDecoration
    {
        return GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Shows T only when no screen has been shown yet.
    /// </summary>
    public void SetInitialScreen<T>() where T : BaseScreen
    {
        if (currentScreen == null)
        {
            SwitchToScreen(GetScreenOfType<T>());
        }
    }

    public void SwitchToScreen<T>() where T : BaseScreen
    {
        SwitchToScreen(GetScreenOfType<T>());
    }

    public void SwitchToPreviousScreen()
    {
        SwitchToScreen(previousScreen);
    }

    private void SwitchToScreen(BaseScreen screen)
    {
        if (screen == currentScreen)
        {
            return;
        }
        if (currentScreen != null)
        {
            currentScreen.Hide();
        }
        previousScreen = currentScreen;
        currentScreen = screen;
        screen.Show();

        // Decorations use the screen's position among the screens, the splash screen being 0.
        int screenIndex = System.Array.IndexOf(GetComponentsInChildren<BaseScreen>(true), screen);
        foreach (BaseDecoration decoration in GetComponentsInChildren<BaseDecoration>(true))
        {
            if (decoration.VisibleInScreen(screenIndex))
            {
                decoration.Show();
            }
            else
            {
                decoration.Hide();
            }
        }
    }
}
