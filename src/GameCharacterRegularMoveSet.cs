/*
 * Clones each assigned move on every read and strips the clones of any chaining, so each regular
 * move stands alone. Each clone gets the character move tag, an empty previous-move list and, if
 * it has frame links, an empty link list on the first one; the assets themselves stay unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewGameCharacterRegularMoveSet", menuName = "Game character regular move set")]
public class GameCharacterRegularMoveSet : ScriptableObject
{
    [SerializeField]
    MoveInfoReorderableList moveSequence;

    public IEnumerable<MoveInfo> Moves
    {
        get
        {
            List<MoveInfo> localMoves = new List<MoveInfo>(moveSequence.Count);

            foreach (MoveInfo moveInfo in moveSequence)
            {
                // Empty slots are skipped.
                if (moveInfo != null)
                {
                    localMoves.Add(Instantiate(moveInfo));
                }
            }

            for (int i = 0; i < localMoves.Count; i++)
            {
                localMoves[i].description = GameCharacter.MoveTag;
                localMoves[i].previousMoves = new MoveInfo[0];

                if (localMoves[i].frameLinks.Length > 0)
                {
                    localMoves[i].frameLinks[0].linkableMoves = new MoveInfo[0];
                }
            }

            return localMoves;
        }
    }
}
