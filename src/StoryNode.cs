using Extensions.Attributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An abstract MonoBehaviour script that handles some details 
/// of implementation of all sub-classes and shared functionality.
/// </summary>
public abstract class StoryNode : MonoBehaviour
{
    #region Serialized fields

    [Header("General node fields")]
    [SerializeField]
    [Limited(0, 9999)]
    protected int identifier;
    /// <summary>
    /// A protected field without SerializeField, so Unity does not save it.
    /// </summary>
    protected Button button;
    [SerializeField]
    protected List<StoryNode> previousNodes = new List<StoryNode>();

    #endregion Serialized fields

    #region Encapsulated fields

    /// <summary>
    /// Just some identifier (uniqe, if possible).
    /// </summary>
    public int Identifier
    {
        get { return identifier; }
    }

    public IList<StoryNode> PreviousNodes
    {
        // The read-only wrapper stops callers from changing the list, yet still shows later
        // changes made by the node.
        get { return previousNodes.AsReadOnly(); }
    }

    #endregion Encapsulated fields

    #region Editor helper methods
    /// <summary>
    /// Draws a red line in the scene view to each earlier node. The gizmo colour is restored after
    /// each line.
    /// </summary>
    void OnDrawGizmos()
    {
        foreach (StoryNode node in previousNodes)
        {
            Color lastColor = Gizmos.color;
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, node.transform.position);
            Gizmos.color = lastColor;
        }
    }
    #endregion
    
}
