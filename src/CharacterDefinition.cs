/*
 * Asset menu entry holding a character's prefab and its animation Avatar.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Definition", fileName = "NewCharacterDefinition")]
public class CharacterDefinition : ScriptableObject
{
    [Header("Game data")]
    public GameObject characterPrefab;
    public Avatar avatar;
}
