/*
 * Serializable grouping of one move, its previous move and next moves.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CombinableMoveInfo
{
    public MoveInfo moveInfo;
    public MoveInfo previousMove;
    public List<MoveInfo> nextMoves;
}
