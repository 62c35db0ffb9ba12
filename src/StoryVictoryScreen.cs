using System;

/// <summary>
/// Shown once every story chapter is complete.
/// </summary>
public class StoryVictoryScreen : BaseScreen
{
    public event Action OnContinuePress = () => { };

    public void ContinueButtonAction()
    {
        OnContinuePress();
    }
}
