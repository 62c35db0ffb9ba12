using UnityEngine;

/// <summary>
/// Each reward item has its type and amount
/// </summary>
public class RewardCapsuleItem
{
    RewardCapsuleItemType itemType;
    int itemAmount;

    /// <summary>
    /// Type and amount are fixed here and have no setters. Unlike RewardSet, the amount is not
    /// clamped.
    /// </summary>
    public RewardCapsuleItem(RewardCapsuleItemType type,
        int amount)
    {
        itemType = type;
        itemAmount = amount;
    }

    public RewardCapsuleItemType ItemType
    {
        get { return itemType; }
    }

    public int ItemAmount
    {
        get { return itemAmount; }
    }

}
