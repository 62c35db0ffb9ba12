using static PriledexEntity.PriledexUnit;
using Extensions.System;
using System;
using UnityEngine;

/// <summary>
/// Main menu; opens the rating prompt and shows the daily reward button when the calendar date has
/// moved past the last claim.
/// </summary>
public class MainScreen : BaseScreen
{
    [SerializeField]
    private GameObject dailyRewardButton;
    [SerializeField]
    private GameObject achievementsButton;
    [SerializeField]
    private ChildEnabler prestigeDisplay;

    public event Action OnStoryModeButtonPress = () => { };
    public event Action OnVersusModeButtonPress = () => { };
    public event Action OnTrainingModeButtonPress = () => { };
    public event Action OnCollectionButtonPress = () => { };

    /// <summary>
    /// Latest fetched time, reused when the reward is claimed so the stored claim date matches the
    /// check that showed the button.
    /// </summary>
    private TimeManagerResult lastTime;

    protected override void Awake()
    {
        base.Awake();
        Singleton<GameManager>.Instance.TimeManager.OnTimeRetrieved += TimeManager_OnTimeRetrieved;
        achievementsButton.SetActive(true);
    }
    private void OnDestroy()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.TimeManager.OnTimeRetrieved -= TimeManager_OnTimeRetrieved;
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        // The rating prompt opens once the app has run over 300 seconds, or when "DoRate" is set,
        // and only while "RateMeShown" is still 0.
        if ((PlayerPrefs.GetInt("RateMeShown") == 0 && Time.realtimeSinceStartup > 300) || (PlayerPrefs.GetInt("DoRate", 0) == 1 && PlayerPrefs.GetInt("RateMeShown") == 0))
        {
            Singleton<PopupManager>.Instance.ShowPopup<RateMePopup>();
        }
        // Shows one prestige marker per prestige level.
        prestigeDisplay.SetEnabledChildCount(Singleton<GameManager>.Instance.PersistentData.prestige);
        dailyRewardButton.SetActive(false);     // I make it false by default so it does not flicker and shows when the date is out mof range
        // The answer arrives through TimeManager_OnTimeRetrieved, which decides whether the reward
        // button shows.
        Singleton<GameManager>.Instance.TimeManager.RequestTime();
    }

    public void StoryModeButtonAction()
    {
        OnStoryModeButtonPress();
    }

    public void VersusModeButtonAction()
    {
        OnVersusModeButtonPress();
    }

    public void TrainingModeButtonAction()
    {
        OnTrainingModeButtonPress();
    }

    public void CollectionButtonAction()
    {
        OnCollectionButtonPress();
    }

    /// <summary>
    /// Will show the daily reward popup and setup the next due date
    /// </summary>
    public void DailyRewardButtonAction()
    {
        // Hidden first so the reward cannot be claimed twice in the same session.
        dailyRewardButton.SetActive(false);
        Singleton<PopupManager>.Instance.ShowPopup<DailyRewardPopup>();
        // Stores the last fetched time, not the device clock; if no time has arrived yet, lastTime
        // holds its default value.
        Singleton<GameManager>.Instance.PersistentData.timestampOfLastDailyReward = lastTime.AsDateTime.ToUnixMillisecs();
        Storage.Current.Save(Singleton<GameManager>.Instance.PersistentData);
    }

    /// <summary>
    /// This will check the time stamp when the daily reward was shown and compare it with the current retrieved timestamp.
    /// If the current date is later than the stored one, then it will show the daily reward button.
    /// </summary>
    /// <param name="currentTime"></param>
    private void TimeManager_OnTimeRetrieved(TimeManagerResult currentTime)
    {
        // Whole calendar dates are compared, so a claim at 23:59 allows another just after
        // midnight.
        lastTime = currentTime;
        // This is the last known stored timestamp when a Daily Prize was retrieved
        DateTime storedTimestamp = Singleton<GameManager>.Instance.PersistentData.timestampOfLastDailyReward.ToDateTimeFromUnixMillisecs().Date;
        // This is the retrieved current timestamp
        DateTime currentTimestamp = currentTime.AsDateTime.Date;
        // If the date has changed, then it will show the daily reward
        dailyRewardButton.SetActive(currentTimestamp > storedTimestamp);
    }

    /// <summary>
    /// Show the platform's own achievements UI when it has one.
    /// </summary>
    public void ShowAchievements()
    {
        if (Achievements.Current.HasOwnGUI)
        {
            Achievements.Current.ShowOwnGUI();
        }
    }
}
