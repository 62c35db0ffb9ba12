using System;
using System.Collections;
using System.Collections.Generic;
using Extensions.System.Colections;
using UnityEngine;

/// <summary>
/// Serves the characters of the character set; a character's full definition is loaded on request.
/// </summary>
public class CharacterManager : MonoBehaviour
{
    [SerializeField]
    private CharacterSet characterSet;

    public event Action<int> OnCharacterDefinitionDownloadSuccess = (int a) => { };

    public int CharacterCount
    {
        get { return characterSet.Count; }
    }

    private void Awake()
    {
        // Characters without a regular move set of their own use the set's default.
        foreach (GameCharacter character in characterSet.Characters)
        {
            if (character.RegularMoveSet == null)
            {
                character.RegularMoveSet = characterSet.DefaultRegularMoveSet;
            }
        }
    }

    public IEnumerable<GameCharacter> GetAllCharacters()
    {
        return characterSet.Characters;
    }

    public IList<int> GetAllIdentifiers()
    {
        return characterSet.Characters.ConvertItems(c => c.Identifier);
    }

    public GameCharacter GetCharacter(int identifier)
    {
        foreach (GameCharacter character in characterSet.Characters)
        {
            if (character.Identifier == identifier)
            {
                return character;
            }
        }
        return null;
    }

    public bool IsCharacterDownloaded(int identifier)
    {
        return GetCharacter(identifier).CharacterDefinition != null;
    }

    /// <summary>
    /// Loads the definition on the next frame, then raises the success event.
    /// </summary>
    public void RetrieveFullCharacter(int identifier)
    {
        StartCoroutine(StartRetrievingCharacter(identifier));
    }

    private IEnumerator StartRetrievingCharacter(int identifier)
    {
        yield return null;
        GameCharacter character = GetCharacter(identifier);
        character.CharacterDefinition = Resources.Load<CharacterDefinition>(character.DefinitionPath);
        if (character.CharacterDefinition != null)
        {
            OnCharacterDefinitionDownloadSuccess(identifier);
        }
    }
}
