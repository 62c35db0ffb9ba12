using UnityEngine;

/// <summary>
/// A character of the character set. Level and experience come from the saved data; the full
/// definition is kept once it has been loaded.
/// </summary>
[System.Serializable]
public class GameCharacter
{
    /// <summary>
    /// The description written on every move the game hands to the fighting engine.
    /// </summary>
    public const string MoveTag = "GameCharacterMove";

    [SerializeField]
    int identifier;
    [SerializeField]
    string name;
    [SerializeField]
    Sprite portrait;
    [SerializeField]
    string definitionPath;
    [SerializeField]
    GameCharacterRegularMoveSet regularMoveSet;
    [SerializeField]
    GameCharacterComboSet comboSet;
    [SerializeField]
    GameCharacterSignatureMoves signatureMoves;

    CharacterDefinition characterDefinition;

    public int Identifier
    {
        get { return identifier; }
    }

    public string Name
    {
        get { return name; }
    }

    public Sprite Portrait
    {
        get { return portrait; }
    }

    public string DefinitionPath
    {
        get { return definitionPath; }
    }

    public GameCharacterRegularMoveSet RegularMoveSet
    {
        get { return regularMoveSet; }
        internal set { regularMoveSet = value; }
    }

    public GameCharacterComboSet ComboSet
    {
        get { return comboSet; }
    }

    public GameCharacterSignatureMoves SignatureMoves
    {
        get { return signatureMoves; }
    }

    public CharacterDefinition CharacterDefinition
    {
        get { return characterDefinition; }
        internal set { characterDefinition = value; }
    }

    /// <summary>
    /// A locked character counts as level 1 with no experience.
    /// </summary>
    public int Level
    {
        get { return SavedData != null ? SavedData.level : 1; }
    }

    public int Experience
    {
        get { return SavedData != null ? SavedData.experience : 0; }
    }

    public int ExperienceToNext
    {
        get { return 100 * Level; }
    }

    PersistentCharacterData SavedData
    {
        get { return Singleton<GameManager>.Instance.PersistentData.GetCharacterData(identifier); }
    }
}
