/*
 * Story node that carries a RewardSet, created at construction so it starts non-null.
 */
using UnityEngine;

public sealed class StoryRewardNode : StoryNode
{
    #region Public fields

    [SerializeField]
    RewardSet rewardSet = new RewardSet();

    #region Encapsulated fields

    public RewardSet RewardSet
    {
        get { return rewardSet; }
    }

    #endregion Encapsulated fields

    #endregion Public fields
}
