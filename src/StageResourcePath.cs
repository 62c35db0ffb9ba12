using UnityEngine;

/// <summary>
/// The resource path of a stage definition.
/// </summary>
[System.Serializable]
public class StageResourcePath
{
    [SerializeField]
    string path;

    public string Path
    {
        get { return path; }
    }
}
