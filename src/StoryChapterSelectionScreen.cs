/*
 * Builds one button per story chapter from StoryModeManager each time the screen is shown. Only
 * chapters up to one past PersistentData.previousChapterIdentifier can be pressed. Pressing an
 * open chapter stores it and shows its number. Continue raises OnContinueConfirm with the stored
 * chapter, and Back raises OnBackButtonPress, so listeners handle the navigation.
 */
using System;
using Extensions.UnityEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen for choosing a story chapter: the first one, and each later one once the one before it
/// is complete.
/// </summary>
public class StoryChapterSelectionScreen : BaseScreen
{
    [SerializeField]
    private Button chapterButtonPrefab;
    [SerializeField]
    private Transform chapterButtonHolder;
    [SerializeField]
    private TextMeshProUGUI selectedChapterText;

    private StoryChapter selectedChapter;

    public event Action OnBackButtonPress = () => { };
    public event Action<StoryChapter> OnContinueConfirm = (StoryChapter a) => { };

    /// <summary>
    /// One past the stored previousChapterIdentifier: with a stored value of 2, chapters with
    /// Identifier 0 to 3 are open and 4 onward are locked.
    /// </summary>
    private int LastChoosableChapter
    {
        get { return Singleton<GameManager>.Instance.PersistentData.previousChapterIdentifier + 1; }
    }

    public override void OnShow()
    {
        base.OnShow();
        selectedChapter = null;
        selectedChapterText.text = Localization.GetString("StoryMode.Label.PickAChapter");
        // Buttons are rebuilt on every show, so the old ones are removed first; otherwise they
        // would pile up and keep stale lock states.
        chapterButtonHolder.DestroyChildren();
        foreach (StoryChapter chapter in Singleton<GameManager>.Instance.StoryModeManager.Chapters)
        {
            Button chapterButton = Instantiate(chapterButtonPrefab, chapterButtonHolder);
            bool choosable = chapter.Identifier <= LastChoosableChapter;
            // Displayed numbers start at 1, so Identifier 0 is labelled as chapter 1.
            chapterButton.GetComponentInChildren<TextMeshProUGUI>().text = Localization.GetStringFormatted(
                choosable ? "StoryMode.Label.Chapter" : "StoryMode.Label.LockedChapter", chapter.Identifier + 1);
            chapterButton.interactable = choosable;
            // The identifier is read into a local here, so each listener passes the value its own
            // chapter had when its button was made.
            int chapterIdentifier = chapter.Identifier;
            chapterButton.onClick.AddListener(() => ChapterButtonAction(chapterIdentifier));
        }
    }

    /// <summary>
    /// Chapters past the next one after the last completed are not chosen.
    /// </summary>
    public void ChapterButtonAction(int chapterIdentifier)
    {
        if (chapterIdentifier <= LastChoosableChapter)
        {
            // The chapter is looked up by list position, so this relies on each chapter's
            // Identifier being equal to its index in Chapters.
            selectedChapter = Singleton<GameManager>.Instance.StoryModeManager.Chapters[chapterIdentifier];
            selectedChapterText.text = Localization.GetStringFormatted("StoryMode.Label.Chapter", chapterIdentifier + 1);
        }
    }

    public void ContinueButtonAction()
    {
        // Nothing is raised until a chapter has been picked since the last OnShow, which resets
        // the selection to null.
        if (selectedChapter != null)
        {
            OnContinueConfirm(selectedChapter);
        }
    }

    public void BackButtonAction()
    {
        OnBackButtonPress();
    }
}
