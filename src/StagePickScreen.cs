/*
 * Each time the screen is shown, it rebuilds one button per stage and preselects the first stage.
 * Choosing a stage records its identifier and shows its name. Continue hands the recorded
 * identifier out through an event.
 */
using System;
using System.Linq;
using Extensions.UnityEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen for choosing the stage of a versus fight; the first stage is chosen until another is.
/// </summary>
public class StagePickScreen : BaseScreen
{
    [SerializeField]
    private Button stageButtonPrefab;
    [SerializeField]
    private Transform stageButtonHolder;
    [SerializeField]
    private TextMeshProUGUI selectedStageNameText;

    private int selectedStageIdentifier;

    public event Action OnBackButtonPress = () => { };
    public event Action<int> OnContinueButtonPress = (int a) => { };

    public override void OnShow()
    {
        base.OnShow();
        StageManager stageManager = Singleton<GameManager>.Instance.StageManager;
        // Clearing the old buttons first keeps repeated shows from stacking duplicates.
        stageButtonHolder.DestroyChildren();
        foreach (int stageIdentifier in stageManager.StageIdentifiers)
        {
            Button stageButton = Instantiate(stageButtonPrefab, stageButtonHolder);
            stageButton.GetComponentInChildren<TextMeshProUGUI>().text = stageManager.GetGameStage(stageIdentifier).Name;
            // The lambda captures the foreach variable, which is fresh on each iteration, so every
            // button keeps its own stage identifier.
            stageButton.onClick.AddListener(() => StageButtonAction(stageIdentifier));
        }
        // Every show resets the choice to the first stage in set order.
        StageButtonAction(stageManager.StageIdentifiers.First());
    }

    public void StageButtonAction(int stageIdentifier)
    {
        selectedStageIdentifier = stageIdentifier;
        selectedStageNameText.text = Singleton<GameManager>.Instance.StageManager.GetGameStage(stageIdentifier).Name;
    }

    public void ContinueButtonAction()
    {
        OnContinueButtonPress(selectedStageIdentifier);
    }

    public void BackButtonAction()
    {
        OnBackButtonPress();
    }
}
