/*
 * Looks up stages in the serialized stage set: their identifiers in set order, or a single stage
 * by its identifier.
 */
using System.Collections.Generic;
using Extensions.System.Colections;
using UnityEngine;

/// <summary>
/// Serves the stages of the stage set.
/// </summary>
public class StageManager : MonoBehaviour
{
    [SerializeField]
    private StageSet stageSet;

    public IEnumerable<int> StageIdentifiers
    {
        get { return stageSet.Stages.ConvertItems(s => s.Identifier); }
    }

    public GameStage GetGameStage(int identifier)
    {
        foreach (GameStage stage in stageSet.Stages)
        {
            if (stage.Identifier == identifier)
            {
                return stage;
            }
        }
        // If no stage has that identifier, the result is null.
        return null;
    }
}
