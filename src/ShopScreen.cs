/*
 * Turns the shop's button presses into events. The screen grants nothing itself; its subscribers
 * carry out each request.
 */
using System;

/// <summary>
/// The shop: rewarded videos for energy, gems, plutonium capsules and health capsules.
/// </summary>
public class ShopScreen : BaseScreen
{
    /// <summary>
    /// Each event starts with an empty handler, so a press with no subscriber does nothing instead
    /// of throwing.
    /// </summary>
    public event Action OnBackButtonPress = () => { };
    public event Action OnVideoForEnergyRequest = () => { };
    public event Action OnVideoForGemsRequest = () => { };
    public event Action OnVideoForPuRequest = () => { };
    public event Action OnVideoForHealthRequest = () => { };

    public void BackButtonAction()
    {
        OnBackButtonPress();
    }

    public void VideoForEnergyButtonAction()
    {
        OnVideoForEnergyRequest();
    }

    public void VideoForGemsButtonAction()
    {
        OnVideoForGemsRequest();
    }

    public void VideoForPuButtonAction()
    {
        OnVideoForPuRequest();
    }

    public void VideoForHealthButtonAction()
    {
        OnVideoForHealthRequest();
    }
}
