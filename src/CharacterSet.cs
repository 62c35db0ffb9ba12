/*
 * Asset holding a list of GameCharacter entries together with a default animation set and a
 * default regular move set, all edited in the inspector and read back through getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Extensions.Attributes;
using Extensions.UnityEngine.EditorUtilities;

[CreateAssetMenu(fileName = "NewCharacterSet", menuName = "Character set")]
public class CharacterSet : ScriptableObject
{
    [SerializeField]
    [WarningIfNull("Default animation set is not assigned.")]
    GameCharacterAnimations defaultAnimations;
    [SerializeField]
    [WarningIfNull("Default regular move set is not assigned.")]
    GameCharacterRegularMoveSet defaultRegularMoveSet;

    /// <summary>
    /// Closes the generic InspectorList over GameCharacter as a serializable concrete type for the
    /// field below.
    /// </summary>
    [Serializable]
    class GameCharacterInspectorList : InspectorList<GameCharacter> { }

    [SerializeField]
    [Space]
    GameCharacterInspectorList gameCharacters = new GameCharacterInspectorList();
    
    public GameCharacterAnimations DefaultAnimations
    {
        get { return defaultAnimations; }
    }

    public GameCharacterRegularMoveSet DefaultRegularMoveSet
    {
        get { return defaultRegularMoveSet; }
    }

    public int Count
    {
        get { return gameCharacters.Count; }
    }

    public IList<GameCharacter> Characters
    {
        get { return gameCharacters; }
    }
}
