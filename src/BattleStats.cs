/// <summary>
/// The counts of one fight; self is player 1.
/// </summary>
public class BattleStats
{
    public int selfAttacks;
    public int foeAttacks;
    public int selfSuccessfulHits;
    public int foeSuccessfulHits;
    /// <summary>
    /// The longest run of self hits with no foe hit between them.
    /// </summary>
    public int maximumCombo;

    public float SelfHitRatio
    {
        get { return selfAttacks == 0 ? 0f : (float)selfSuccessfulHits / selfAttacks; }
    }

    public float FoeHitRatio
    {
        get { return foeAttacks == 0 ? 0f : (float)foeSuccessfulHits / foeAttacks; }
    }
}
