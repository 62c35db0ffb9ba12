/*
 * Builds daily reward capsules as lists of exactly two items and lets callers enumerate them. The
 * regular capsule draws both items at random; the last capsule pairs one random draw with a random
 * character at level 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items of one daily reward capsule.
/// </summary>
public class RewardCapsule : IEnumerable<RewardCapsuleItem>
{
    private readonly List<RewardCapsuleItem> items = new List<RewardCapsuleItem>();

    /// <summary>
    /// Two random items.
    /// </summary>
    public static RewardCapsule GenerateDailyRewardCapsule()
    {
        RewardCapsule rewardCapsule = new RewardCapsule();
        rewardCapsule.items.Add(GenerateRandomItem());
        rewardCapsule.items.Add(GenerateRandomItem());
        return rewardCapsule;
    }

    /// <summary>
    /// One random item and a random character at level 1.
    /// </summary>
    public static RewardCapsule GenerateDailyRewardCapsuleLast()
    {
        RewardCapsule rewardCapsule = new RewardCapsule();
        rewardCapsule.items.Add(GenerateRandomItem());
        rewardCapsule.items.Add(new RewardCapsuleItem(RewardCapsuleItemType.RandomCharacter, 1));
        return rewardCapsule;
    }

    private static RewardCapsuleItem GenerateRandomItem()
    {
        // With ints, Random.Range excludes its upper bound, so cases 0 to 3 each come up with a
        // chance of one in four.
        switch (Random.Range(0, 4))
        {
            case 0:
                // Because the upper bound is excluded, energy comes out as 1 or 2, and gems below
                // as 50 to 100.
                return new RewardCapsuleItem(RewardCapsuleItemType.EnergyCapsule, Random.Range(1, 3));
            case 1:
                return new RewardCapsuleItem(RewardCapsuleItemType.Gem, Random.Range(50, 101));
            case 2:
                return new RewardCapsuleItem(RewardCapsuleItemType.HealCpasule, 1);
            default:
                return new RewardCapsuleItem(RewardCapsuleItemType.PlutoniumCapsule, 1);
        }
    }

    public IEnumerator<RewardCapsuleItem> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
