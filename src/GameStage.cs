/*
 * Serializable stage entry pairing inspector data (id, name, preview, definition path) with a
 * StageDefinition reference held at runtime.
 */
using UnityEngine;

[System.Serializable]
public class GameStage
{
    [SerializeField]
    int identifier;
    [SerializeField]
    string name;
    [SerializeField]
    Sprite preview;
    [SerializeField]
    StageResourcePath definitionPath;
    /// <summary>
    /// Private and without SerializeField, so Unity does not save it; it only changes through the
    /// internal setter below.
    /// </summary>
    StageDefinition stageDefinition;

    public int Identifier
    {
        get { return identifier; }
    }

    public string Name
    {
        get { return name; }
    }

    public Sprite Preview
    {
        get { return preview; }
    }

    public StageResourcePath DefinitionPath
    {
        get { return definitionPath; }
    }

    public StageDefinition StageDefinition
    {
        get { return stageDefinition; }
        internal set { stageDefinition = value; }
    }
}
