/*
 * Asset listing the game's stages, exposed as an IList and a count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extensions.UnityEngine.EditorUtilities;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "NewStageSet", menuName = "Stage Set")]
public class StageSet : ScriptableObject
{
    [Serializable]
    class GameStageInspectorList : InspectorList<GameStage> { }

    [SerializeField]
    GameStageInspectorList gameStages = new GameStageInspectorList();
    
    public int Count
    {
        get { return gameStages.Count; }
    }

    public IList<GameStage> Stages
    {
        get { return gameStages; }
    }

    /// <summary>
    /// Drops every stage's runtime StageDefinition reference; the serialized stage data itself is
    /// left as is.
    /// </summary>
    internal void Clean()
    {
        foreach (GameStage gameStage in gameStages)
        {
            gameStage.StageDefinition = null;
        }
    }
}
