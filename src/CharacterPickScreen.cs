/*
 * Lets the player choose one of their unlocked characters and preview its 3D model before
 * continuing. OnShow resets the preview panel and rebuilds one button per unlocked character. A
 * press on any CharacterButton fills in the name, portrait and level. It then either requests the
 * full character download or, if the character is already downloaded, places the model at once
 * through OnFullCharacterRetrieved, which is also the download-success handler. The
 * showLoadedCharacter flag and retrievedCharacter link these steps. Continue raises
 * OnContinueButtonPress with the selected identifier only once a model has been placed for the
 * current selection.
 */
using Extensions.UnityEngine;
using System;
using TMPro;
using UnityEngine;

public class CharacterPickScreen : BaseScreen
{
    [SerializeField]
    private CharacterButton characterSelectionButtonPrefab;
    [SerializeField]
    private Transform characterSelectionButtonHolder;
    [SerializeField]
    private TextMeshProUGUI selectedCharacterNameText;
    [SerializeField]
    private CharacterButton selectedCharacterDisplay;
    /// <summary>
    /// The scene object tagged "Respawn", looked up again on every placement and kept so hide, Back
    /// and Continue can destroy the spawned model.
    /// </summary>
    private GameObject characterHolder;
    private GameObject characterPrefab;

    /// <summary>
    /// Non-null only after a model has been placed for the current selection; this is the gate
    /// ContinueButtonAction checks.
    /// </summary>
    private GameCharacter retrievedCharacter;
    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check even
    /// when nobody has subscribed.
    /// </summary>
    public event Action OnBackButtonPress = () => { };
    public event Action<int> OnContinueButtonPress = (int a) => { };

    /// <summary>
    /// True from OnShow until hide, Continue or destroy; download completions outside that window
    /// are ignored.
    /// </summary>
    private bool showLoadedCharacter;

    protected override void Awake()
    {
        base.Awake();
        // OnPointerUp is reached through the type, so this handler runs for every CharacterButton
        // press and must be removed in OnDestroy.
        CharacterButton.OnPointerUp += ShowSelectedCharacterInfo;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }
    private void OnDestroy()
    {
        showLoadedCharacter = false;
        CharacterButton.OnPointerUp -= ShowSelectedCharacterInfo;
        // The unsubscribe is skipped when the GameManager instance is null at destruction.
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
        }
    }
    public override void OnShow()
    {
        base.OnShow();
        showLoadedCharacter = true;
        // The panel is reset to a prompt: display hidden, centred prompt text and a transparent
        // tint. LinkedCharacter is null, so no download can match until a pick is made.
        selectedCharacterDisplay.gameObject.SetActive(false);
        selectedCharacterNameText.text = Localization.GetString("MainMenu.Label.PickACharacter");
        selectedCharacterNameText.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Midline;
        selectedCharacterDisplay.CharacterSprite = null;
        selectedCharacterDisplay.CharacterColor = Color.white.WithAlpha(0f);
        selectedCharacterDisplay.LinkedCharacter = null;

        CreateCharacterButtons();
       

    }
    public override void OnHide()
    {
        base.OnHide();
        if (characterHolder != null)
        {
            characterHolder.transform.DestroyChildren();
        }
        showLoadedCharacter = false;
        retrievedCharacter = null;
    }

    /// <summary>
    /// This will create a list of selection characters by traversing the pre-retrieved available characters
    /// and create a button for each one of them as selection buttons.
    /// </summary>
    private void CreateCharacterButtons()
    {
        // Old buttons are destroyed first, so showing the screen again does not duplicate them.
        characterSelectionButtonHolder.DestroyChildren();
        foreach (GameCharacter character in Singleton<GameManager>.Instance.CharacterManager.GetAllCharacters())
        {
            // Locked characters get no button at all.
            if (!Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier))
            {
                continue;
            }
            CharacterButton characterButton = Instantiate(characterSelectionButtonPrefab);
            characterButton.LinkedCharacter = character;
            characterButton.SetLevel(character.Level);
            characterButton.CharacterSprite = character.Portrait;
            characterButton.transform.SetParent(characterSelectionButtonHolder, false);
        }
        // Buttons are ordered by ascending identifier, e.g. identifiers 7, 2, 5 end up as 2, 5, 7.
        characterSelectionButtonHolder.SortChildren<CharacterButton>((b1, b2) => b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier);
    }

    /// <summary>
    /// This will be a callback to when one of the character buttons is selected, so it will fedtch the
    /// name and will set as active the selected character button
    /// </summary>
    /// <param name="character">The selected character in the listt</param>
    private void ShowSelectedCharacterInfo(GameCharacter character)
    {
        selectedCharacterNameText.text = character.Name;
        selectedCharacterDisplay.gameObject.SetActive(true);
        // The name moves to the top right while a character is shown; OnShow sets it back to
        // Midline for the prompt.
        selectedCharacterNameText.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.TopRight;
        selectedCharacterDisplay.LinkedCharacter = character;
        selectedCharacterDisplay.CharacterSprite = character.Portrait;
        selectedCharacterDisplay.SetLevel(character.Level);
        // Continue waits again until this character's model is placed.
        retrievedCharacter = null;
        int characterId = character.Identifier;
        // A cached character is placed synchronously. Otherwise the model appears later, when the
        // download-success event calls the same handler.
        if (!Singleton<GameManager>.Instance.CharacterManager.IsCharacterDownloaded(characterId))
        {
            Singleton<GameManager>.Instance.CharacterManager.RetrieveFullCharacter(characterId);
        }
        else
        {
            OnFullCharacterRetrieved(characterId);
        }
    }

    private void OnFullCharacterRetrieved(int characterId)
    {
        // Stale downloads finishing after hide, Continue or another selection are ignored here.
        if (!showLoadedCharacter || characterId != selectedCharacterDisplay.LinkedCharacter?.Identifier)
        {
            return;
        }
        // If no object carries the tag, nothing is placed and retrievedCharacter stays null, so
        // Continue shows the message popup.
        characterHolder = GameObject.FindGameObjectWithTag("Respawn");
        if (characterHolder != null)
        {
            // Any earlier model is removed so only the current selection is displayed.
            characterHolder.transform.DestroyChildren();
            retrievedCharacter = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId);
            characterPrefab = Instantiate(retrievedCharacter.CharacterDefinition.characterPrefab);
            characterPrefab.transform.SetParent(characterHolder.transform, false);
            // The scale is fixed at 5.1. Position and rotation (as Euler angles) come from the
            // prefab's SelectionParameters component.
            characterPrefab.transform.localScale = new Vector3(5.1f, 5.1f, 5.1f);
            characterPrefab.transform.localPosition = characterPrefab.GetComponent<SelectionParameters>().position;
            characterPrefab.transform.localRotation = Quaternion.Euler(characterPrefab.GetComponent<SelectionParameters>().rotation);
            SkinnedMeshRenderer skinnedMeshRenderer = characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                foreach (Material mat in skinnedMeshRenderer.materials)
                {
                    // Only the first SkinnedMeshRenderer found is changed. Its materials property
                    // returns per-renderer material instances, so the shared materials keep their
                    // shader.
                    mat.shader = Shader.Find("Mobile/Bumped Diffuse");
                }
            }
        }
    }

    public void BackButtonAction()
    {
        if (characterHolder != null)
        {
            characterHolder.transform.DestroyChildren();
        }
        OnBackButtonPress();
    }

    public void ContinueButtonAction()
    {
        // retrievedCharacter is null both when nothing is picked and while a picked character's
        // model is still downloading.
        if(retrievedCharacter != null)
        {
            if (characterHolder != null)
            {
                characterHolder.transform.DestroyChildren();
            }
            // Clearing the flag stops a download finishing after Continue from spawning a model
            // again.
            showLoadedCharacter = false;
            OnContinueButtonPress(selectedCharacterDisplay.LinkedCharacter.Identifier);
        }
        else
        {
            var popup = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
            // The title is the English text when the current language is "en" and the Spanish text
            // for any other language.
            popup.TitleText = Localization.CurrentLanguage == "en" ? "There is no character selected." : "No hay ningun personaje seleccionado.";
            popup.CaptionText = string.Empty;
            popup.ButtonText = Localization.GetString("UI.Button.OK");
        }
    }

 

}
