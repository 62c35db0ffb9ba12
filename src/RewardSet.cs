/*
 * Serializable bundle of reward counts for energy, gems, plutonium capsules and life capsules,
 * plus a hero string.
 */
using Extensions.System;
using UnityEngine;

[System.Serializable]
public class RewardSet
{
    [SerializeField]
    int energyCount;
    [SerializeField]
    int gemCount;
    [SerializeField]
    int plutoniumCapsuleCount;
    [SerializeField]
    int lifeCapsuleCount;
    [SerializeField]
    string rewardHeroString;

    public int GemCount
    {
        get { return gemCount; }
        // Writes from code go through ClampToPositive, while values typed in the inspector land in
        // the fields directly and skip that step.
        set { gemCount = value.ClampToPositive(); }
    }

    public int PlutoniumCapsuleCount
    {
        get { return plutoniumCapsuleCount; }
        set { plutoniumCapsuleCount = value.ClampToPositive(); }
    }

    public int LifeCapsuleCount
    {
        get { return lifeCapsuleCount; }
        set { lifeCapsuleCount = value.ClampToPositive(); }
    }

    public int EnergyCount
    {
        get { return energyCount; }
        set { energyCount = value.ClampToPositive(); }
    }
}
