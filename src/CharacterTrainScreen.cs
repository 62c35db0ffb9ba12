using Extensions.UnityEngine;
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Screen for choosing an unlocked character to train; Train reports the selected identifier.
/// </summary>
public class CharacterTrainScreen : BaseScreen
{
    [SerializeField]
    private CharacterButton characterSelectionButtonPrefab;
    [SerializeField]
    private Transform characterSelectionButtonHolder;
    [SerializeField]
    private TextMeshProUGUI selectedCharacterNameText;
    [SerializeField]
    private CharacterButton selectedCharacterDisplay;
    private Transform characterHolder;
    private GameObject characterPrefab;

    public event Action OnBackButtonPress = () => { };
    public event Action<int> OnTrainButtonPress = (int a) => { };

    protected override void Awake()
    {
        base.Awake();
        // Static event; it is removed again in OnDestroy so a destroyed screen is not called.
        CharacterButton.OnPointerUp += ShowSelectedCharacterInfo;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }
    public override void OnHide()
    {
        base.OnHide();
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
        }
    }
    private void OnDestroy()
    {
        CharacterButton.OnPointerUp -= ShowSelectedCharacterInfo;
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
        }
    }
    public override void OnShow()
    {
        base.OnShow();
        selectedCharacterNameText.text = Localization.GetString("MainMenu.Label.PickACharacter");
        selectedCharacterDisplay.CharacterSprite = null;
        selectedCharacterDisplay.CharacterColor = Color.white.WithAlpha(0f);
        selectedCharacterDisplay.LinkedCharacter = null;
        // Buttons are rebuilt each time so the unlock state and levels are current.
        CreateCharacterButtons();
    }
    /// <summary>
    /// This will create a list of selection characters by traversing the pre-retrieved available characters
    /// and create a button for each one of them as selection buttons.
    /// </summary>
    private void CreateCharacterButtons()
    {
        characterSelectionButtonHolder.DestroyChildren();
        foreach (GameCharacter character in Singleton<GameManager>.Instance.CharacterManager.GetAllCharacters())
        {
            // Locked characters are left out of the training list.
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
        // Sorted by identifier ascending; subtraction assumes identifiers are close enough not to
        // overflow.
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
        selectedCharacterDisplay.LinkedCharacter = character;
        selectedCharacterDisplay.CharacterSprite = character.Portrait;
        selectedCharacterDisplay.SetLevel(character.Level);
        int characterId = character.Identifier;
        // A cached definition is shown at once; otherwise the download event calls
        // OnFullCharacterRetrieved later.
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
        // Downloads that complete while the screen is hidden, or for another character, are ignored.
        if (!Shown || characterId != selectedCharacterDisplay.LinkedCharacter?.Identifier)
        {
            return;
        }
        // The holder is the object tagged "Respawn"; if no such object exists nothing is shown.
        characterHolder = GameObject.FindGameObjectWithTag("Respawn")?.transform;
        if (characterHolder != null)
        {
            // Removes the previous model so only the current selection is displayed.
            characterHolder.DestroyChildren();
            GameCharacter retrievedCharacter = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId);
            characterPrefab = Instantiate(retrievedCharacter.CharacterDefinition.characterPrefab);
            characterPrefab.transform.SetParent(characterHolder, false);
            // Uniform scale for all models; position and rotation come from the prefab's
            // SelectionParameters, which must be present.
            characterPrefab.transform.localScale = new Vector3(5.1f, 5.1f, 5.1f);
            characterPrefab.transform.localPosition = characterPrefab.GetComponent<SelectionParameters>().position;
            characterPrefab.transform.localRotation = Quaternion.Euler(characterPrefab.GetComponent<SelectionParameters>().rotation);
            SkinnedMeshRenderer skinnedMeshRenderer = characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                foreach (Material mat in skinnedMeshRenderer.materials)
                {
                    mat.shader = Shader.Find("Mobile/Bumped Diffuse");
                }
            }
        }
    }

    public void BackButtonAction()
    {
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
        }
        OnBackButtonPress();
    }

    public void TrainButtonAction()
    {
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
        }
        // LinkedCharacter is null until a button is pressed after OnShow; without a selection
        // nothing is reported.
        if (selectedCharacterDisplay.LinkedCharacter != null)
        {
            OnTrainButtonPress(selectedCharacterDisplay.LinkedCharacter.Identifier);
        }
    }

}
