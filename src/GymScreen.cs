/*
 * Shows the character currently in training, if there is one, with a countdown, and turns menu
 * item indices into four events. OnShow asks the time manager for the current time once. The
 * callback stores that time and zeroes a seconds counter. Update then adds frame time to the
 * counter, so the remaining time is computed from the fetched time plus the elapsed seconds. The
 * countdown text changes only while the valid flag is set; the callback sets it and OnHide clears
 * it.
 */
using System;
using UnityEngine;
using TMPro;

public class GymScreen : BaseScreen
{
    [SerializeField]
    private CharacterButton trainingCharacterDisplay;
    [SerializeField]
    private TextMeshProUGUI trainingCharacterTime;
    [SerializeField]
    private GameObject fastForwardButton;


    /// <summary>
    /// Set when the time callback arrives and cleared on hide; Update draws nothing while it is
    /// false.
    /// </summary>
    private bool screenShowTimestampValid;
    /// <summary>
    /// Read only while the valid flag is set, so the initial value is never used for the countdown.
    /// </summary>
    private DateTime screenShowTimestamp = DateTime.Today;
    private float screenShowSeconds;

    public event Action OnPracticeButtonPressed = () => { };
    public event Action OnTrainButtonPressed = () => { };
    public event Action OnTrainSkipButtonPressed = () => { };
    public event Action OnBackButtonPressed = () => { };

    public void Update()
    {
        // Seconds accumulate from the moment of the answer, so the clock advances locally without
        // asking for the time every frame.
        screenShowSeconds += Time.deltaTime;
        if (screenShowTimestampValid)
        {
            // Estimated now is the fetched time plus the elapsed seconds, e.g. 10:00:00 fetched
            // and 90 s elapsed gives 10:01:30.
            var remainingTime = Singleton<GameManager>.Instance.PersistentData.RemainingTrainingTime(screenShowTimestamp.AddSeconds(screenShowSeconds));
            // A finished training would give a negative span; it is clamped so the text reads
            // 00:00:00.
            if (remainingTime < TimeSpan.Zero)
            {
                remainingTime = TimeSpan.Zero;
            }
            // TimeSpan.Hours leaves out whole days, so 1 day 2 h 3 min 4 s is shown as 02:03:04.
            trainingCharacterTime.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        // A negative identifier means nothing is training, and the portrait, timer and
        // fast-forward button are hidden.
        if (Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
        {
            trainingCharacterDisplay.gameObject.SetActive(true);
            trainingCharacterTime.gameObject.SetActive(true);
            fastForwardButton.SetActive(true);
            var character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier);
            trainingCharacterDisplay.CharacterSprite = character.Portrait;
            trainingCharacterDisplay.SetLevel(character.Level);
        }
        else
        {
            trainingCharacterDisplay.gameObject.SetActive(false);
            trainingCharacterTime.gameObject.SetActive(false);
            fastForwardButton.SetActive(false);
        }

        // The counter is zeroed together with the new timestamp, so the elapsed time starts from
        // the moment of the answer.
        Singleton<GameManager>.Instance.TimeManager.RequestTimeWithCallback((time) =>
        {
            screenShowSeconds = 0f;
            screenShowTimestampValid = true;
            screenShowTimestamp = time.AsDateTime;
        });
    }

    public override void OnHide()
    {
        screenShowTimestampValid = false;
    }

    /// <summary>
    /// If its zero, it will raise the practice action
    /// If its one, it will raise the train action
    /// If its two, it will raise the train skip action
    /// Any other value raises the back action
    /// </summary>
    /// <param name="itemIndex"></param>
    public void GymMenuItemClick(int itemIndex)
    {
        switch (itemIndex)
        {
            case 0:
                OnPracticeButtonPressed();
                break;
            case 1:
                OnTrainButtonPressed();
                break;
            case 2:
                OnTrainSkipButtonPressed();
                break;
            default:
                OnBackButtonPressed();
                break;
        }
    }
}
