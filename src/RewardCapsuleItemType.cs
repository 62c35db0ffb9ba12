/// <summary>
/// The kinds of item that a reward capsule item can hold.
/// </summary>
public enum RewardCapsuleItemType
{
    EnergyCapsule,
    Gem,
    HealCpasule,
    PlutoniumCapsule,
    RandomCharacter
}
