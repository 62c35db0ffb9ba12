/*
 * Clones the assigned moves on every read and chains the clones into one combo: each is tagged
 * with the character move tag, points back at the clone before it and, through its first frame
 * link, forward at the one after it. Edits land only on the Instantiate copies, not on the
 * serialized assets.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewGameCharacterComboSet", menuName = "Game character combo set")]
public class GameCharacterComboSet : ScriptableObject
{
    [SerializeField]
    MoveInfoReorderableList moveSequence;

    public IEnumerable<MoveInfo> ComboMoves
    {
        get
        {
            // Capacity counts empty slots as well; those are skipped below.
            List<MoveInfo> localComboMoves = new List<MoveInfo>(moveSequence.Count);

            foreach (MoveInfo moveInfo in moveSequence)
            {
                if (moveInfo != null)
                {
                    localComboMoves.Add(Instantiate(moveInfo));
                }
            }

            for (int i = 0; i < localComboMoves.Count; i++)
            {
                // For clones A, B, C: A gets no previous move and links to B, B gets A and links
                // to C, C gets B and an empty link list.
                MoveInfo previousMove = (i > 0) ? localComboMoves[i - 1] : null;
                MoveInfo currentMove = localComboMoves[i];
                MoveInfo nextMove = (i < (localComboMoves.Count - 1)) ? localComboMoves[i + 1] : null;    

                localComboMoves[i] = TagAndCombineMove(previousMove, currentMove, nextMove);
            }

            return localComboMoves;
        }
    }

    MoveInfo TagAndCombineMove(MoveInfo previousMove, MoveInfo currentMove, MoveInfo nextMove)
    {
        if (currentMove == null)
        {
            return null;
        }

        currentMove.description = GameCharacter.MoveTag;

        #region Frame Links

        if (nextMove != null)
        {
            // Only the first frame link is rewritten; a move without frame links gets no forward
            // link.
            if (currentMove.frameLinks.Length > 0)
            {
                currentMove.frameLinks[0].linkableMoves = new MoveInfo[] { nextMove };
            }
        }
        else
        {
            if (currentMove.frameLinks.Length > 0)
            {
                currentMove.frameLinks[0].linkableMoves = new MoveInfo[0];
            }
        }

        #endregion

        #region Previous Moves

        if (previousMove != null)
        {
            currentMove.previousMoves = new MoveInfo[] { previousMove };
        }
        else
        {
            currentMove.previousMoves = new MoveInfo[0];
        }

        #endregion

        return currentMove;
    }
}
