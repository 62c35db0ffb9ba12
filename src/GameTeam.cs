using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The story team: its members in order and the one chosen for the next fight.
/// </summary>
public class GameTeam : IEnumerable<GameTeamMember>
{
    private readonly List<GameTeamMember> members = new List<GameTeamMember>();

    public GameTeamMember SelectedMember { get; set; }

    public bool IsAbleToFight
    {
        get { return members.Exists(m => !m.IsDead); }
    }

    /// <summary>
    /// New members start at full health, or with the given health ratios.
    /// </summary>
    public void InitializeMembers(IEnumerable<int> characterIdentifiers, float[] healthRatios = null)
    {
        members.Clear();
        SelectedMember = null;
        foreach (int characterIdentifier in characterIdentifiers)
        {
            members.Add(new GameTeamMember(characterIdentifier, healthRatios != null ? healthRatios[members.Count] : 1f));
        }
    }

    public PersistentTeam ConvertToPersistentData()
    {
        return new PersistentTeam
        {
            memberIdentifiers = members.Select(m => m.CharacterIdentifier).ToArray(),
            memberHealthRatios = members.Select(m => m.HealthRatio).ToArray()
        };
    }

    public IEnumerator<GameTeamMember> GetEnumerator()
    {
        return members.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
