/*
 * Exposes three serialized moves, tagging each with the character move tag when it is read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewGameCharacterMoves", menuName = "Game character moves")]
public class GameCharacterSignatureMoves : ScriptableObject
{
    [SerializeField]
    MoveInfo intro;
    [SerializeField]
    MoveInfo special; 
    [SerializeField]
    MoveInfo ultimate;

    public MoveInfo Intro
    {
        get { return TagMove(intro); }
    }

    public MoveInfo Special
    {
        get { return TagMove(special); }
    }

    public MoveInfo Ultimate
    {
        get { return TagMove(ultimate); }
    }

    /// <summary>
    /// No copy is made here: the tag is written onto the referenced MoveInfo itself, and an
    /// unassigned slot returns null.
    /// </summary>
    MoveInfo TagMove(MoveInfo moveInfo)
    {
        if (moveInfo == null)
        {
            return null;
        }

        moveInfo.description = GameCharacter.MoveTag;

        return moveInfo;
    }
}
