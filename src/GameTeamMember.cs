/// <summary>
/// A story team member: which character it is and its health ratio, where 1 is full; at or below 0
/// it counts as dead.
/// </summary>
public class GameTeamMember
{
    public GameTeamMember(int characterIdentifier, float healthRatio)
    {
        CharacterIdentifier = characterIdentifier;
        HealthRatio = healthRatio;
    }

    public int CharacterIdentifier { get; private set; }

    public float HealthRatio { get; set; }

    public bool IsDead
    {
        get { return HealthRatio <= 0f; }
    }
}
