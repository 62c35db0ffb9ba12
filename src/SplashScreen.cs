using System;

public class SplashScreen : BaseScreen
{
    public event Action OnPointerUp = () => { };

    /// <summary>
    /// A tap anywhere on the splash screen.
    /// </summary>
    public void TapButtonAction()
    {
        OnPointerUp();
    }
}
