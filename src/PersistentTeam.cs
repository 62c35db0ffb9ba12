using System;

/// <summary>
/// The story team as saved: member identifiers and their health, in team order.
/// </summary>
[Serializable]
public class PersistentTeam
{
    public int[] memberIdentifiers = new int[0];
    public float[] memberHealthRatios = new float[0];
}
