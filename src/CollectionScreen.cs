/*
 * Lists every character, locked or not, and shows details for the one pressed. Locked buttons are
 * tinted black. Unlocked characters get level, experience and profile text, while locked ones get
 * an "unobtained" label and an enabled unlock button. After the text, the model is placed under
 * the "Respawn" object in the same way as the pick screen, except that locked models are drawn
 * flat black. The selected character and its identifier are the shared state. The download
 * callback matches against the identifier, a language change re-runs the selection handler from
 * the stored character, and Unlock reports the identifier.
 */
using static PriledexEntity.PriledexUnit;
using Extensions.System;
using Extensions.UnityEngine;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectionScreen : BaseScreen
{
    [SerializeField]
    private CharacterButton characterSelectionButtonPrefab;
    [SerializeField]
    private Transform characterSelectionButtonHolder;

    [SerializeField]
    private TextMeshProUGUI selectedCharacterNameText;
    [SerializeField]
    private TextMeshProUGUI levelInfoText;
    [SerializeField]
    private TextMeshProUGUI descriptionInfoText;
    [SerializeField]
    private Button unlockButton;

    /// <summary>
    /// Holder of the spawned model, kept so hide and Back can destroy it.
    /// </summary>
    private Transform characterHolder;
    private GameObject characterPrefab;

    /// <summary>
    /// The last pressed character, null after OnShow; OnLanguageChanged re-runs the selection from
    /// it.
    /// </summary>
    private GameCharacter character;
    /// <summary>
    /// -1 after OnShow until a character is pressed; it is both the download-match key and the
    /// value reported by Unlock.
    /// </summary>
    private int selectedCharacterIdentifier;

    public event Action<int> OnUnlockButtonPress = (int a) => { };
    public event Action OnBackButtonPress = () => { };

    protected override void Awake()
    {
        base.Awake();
        // All three handlers are removed again in OnDestroy.
        CharacterButton.OnPointerUp += OnCharacterButtonPressed;
        Localization.OnLanguageChanged += OnLanguageChanged;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }

    private void OnDestroy()
    {
        CharacterButton.OnPointerUp -= OnCharacterButtonPressed;
        Localization.OnLanguageChanged -= OnLanguageChanged;
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        // Selection, unlock button and texts are cleared before the buttons are rebuilt.
        selectedCharacterIdentifier = -1;
        character = null;
        unlockButton.interactable = false;
        selectedCharacterNameText.text = Localization.GetString("MainMenu.Label.PickACharacter");
        descriptionInfoText.text = string.Empty;
        levelInfoText.text = string.Empty;
        CreateCharacterButtons();
    }

    internal void CreateCharacterButtons()
    {
        characterSelectionButtonHolder.DestroyChildren();
        // The loop variable shadows the character field, so the stored selection is not changed
        // here.
        foreach (GameCharacter character in Singleton<GameManager>.Instance.CharacterManager.GetAllCharacters())
        {
            CharacterButton characterButton = Instantiate(characterSelectionButtonPrefab);
            characterButton.LinkedCharacter = character;
            characterButton.SetLevel(character.Level);
            characterButton.CharacterSprite = character.Portrait;
            characterButton.transform.SetParent(characterSelectionButtonHolder, false);

            var isUnlocked = Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier);
            // Unlike the pick screen, locked characters still get a button, tinted black instead
            // of white.
            characterButton.CharacterColor = isUnlocked ? Color.white : Color.black;
        }
        characterSelectionButtonHolder.SortChildren<CharacterButton>((b1, b2) => b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier);
    }

    /// <summary>
    /// Re-running the selection handler redraws every localized text in the new language. It also
    /// places the model again, directly or after a download.
    /// </summary>
    internal void OnLanguageChanged(string language)
    {
        if (character != null)
        {
            OnCharacterButtonPressed(character);
        }
    }

    internal void OnCharacterButtonPressed(GameCharacter character)
    {
        this.character = character;
        selectedCharacterIdentifier = character.Identifier;
        selectedCharacterNameText.text = character.Name;
        var isUnlocked = Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier);
        // The unlock button can be pressed only for a locked character.
        unlockButton.interactable = !isUnlocked;
        if (isUnlocked)
        {
            // The level line is formatted from Level, Experience and ExperienceToNext.
            levelInfoText.text = Localization.GetStringFormatted("UI.Collection.LevelText", character.Level, character.Experience, character.ExperienceToNext).UnescapeBasic();
            // The profile key is "Profile." plus the name in PascalCase. The story uses the same
            // key with ".Story" and follows after a blank line. Names without such an entry fall
            // back to the "Profile.Generic" pair.
            var profileName = $"Profile.{character.Name.ToPascalCase()}";
            Debug.Log(profileName);
            if (Localization.HasString(profileName))
            {
                descriptionInfoText.text = Localization.GetString(profileName).UnescapeBasic();
                descriptionInfoText.text += "\n\n" + Localization.GetString(profileName + ".Story").UnescapeBasic();
            }
            else
            {
                descriptionInfoText.text = Localization.GetString("Profile.Generic").UnescapeBasic();
                descriptionInfoText.text += "\n\n" + Localization.GetString("Profile.Generic.Story").UnescapeBasic();
            }
        }
        else
        {
            levelInfoText.text = Localization.GetString("MainMenu.Label.Unobtained");
            descriptionInfoText.text = string.Empty;
        }
        // The download handling is the same as on the pick screen; a cached character is placed
        // immediately.
        int characterId = character.Identifier;
        if (!Singleton<GameManager>.Instance.CharacterManager.IsCharacterDownloaded(characterId))
        {
            Singleton<GameManager>.Instance.CharacterManager.RetrieveFullCharacter(characterId);
        }
        else
        {
            OnFullCharacterRetrieved(characterId);
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
        }
    }

    private void OnFullCharacterRetrieved(int characterId)
    {
        // Late downloads for a hidden screen or another character do not spawn a model.
        if (!Shown || characterId != selectedCharacterIdentifier)
        {
            return;
        }
        // If no object is tagged "Respawn", nothing is shown.
        characterHolder = GameObject.FindGameObjectWithTag("Respawn")?.transform;
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
            GameCharacter retrievedCharacter = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId);
            characterPrefab = Instantiate(retrievedCharacter.CharacterDefinition.characterPrefab);
            characterPrefab.transform.SetParent(characterHolder, false);
            characterPrefab.transform.localScale = new Vector3(5.1f, 5.1f, 5.1f);
            characterPrefab.transform.localPosition = characterPrefab.GetComponent<SelectionParameters>().position;
            characterPrefab.transform.localRotation = Quaternion.Euler(characterPrefab.GetComponent<SelectionParameters>().rotation);
            SkinnedMeshRenderer skinnedMeshRenderer = characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                // The unlock state is read once per placement and applied to every material.
                var isUnlocked = Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(characterId);
                foreach (Material mat in skinnedMeshRenderer.materials)
                {
                    mat.shader = Shader.Find("Mobile/Bumped Diffuse");
                    if (!isUnlocked)
                    {
                        // For a locked character the bumped shader just set is replaced by a
                        // plain-colour shader with _Color black.
                        mat.shader = Shader.Find("Mobile/Plain color");
                        mat.SetColor("_Color", Color.black);
                    }
                }
            }
        }
    }

    public void UnlockButtonAction()
    {
        // Reports -1 if nothing has been pressed since OnShow.
        OnUnlockButtonPress(selectedCharacterIdentifier);
    }

    public void BackButtonAction()
    {
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
        }
        OnBackButtonPress();
    }

}
