/*
 * Scene component describing one story chapter: its id, the stage it is played on, its nodes and
 * the rewards per combat and at chapter end. Nodes are looked up by identifier or narrowed down to
 * their combat nodes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Extensions.Attributes;
using Extensions.System.Colections;
using UnityEngine;

public class StoryChapter : MonoBehaviour
{
    #region Serialized fields

    [Header("Chapter data")]
    [SerializeField][Limited(0, 999)]
    int identifier;
    [SerializeField]
    int stageIdentifier;
    public List<StoryNode> storyNodes;

    [Header("Per combat rewards")]
    public int perCombatExperience;
    public RewardSet perCombatReward;

    [Header("Global rewards")]
    public RewardSet partialFinalReward;
    public RewardSet fullFinalReward;
    
    #endregion Serialized fields

    #region Encapsulated fields

    public int Identifier
    {
        get { return identifier; }
    }

    public int StageIdentifier
    {
        get { return stageIdentifier; }
    }

    /// <summary>
    /// Built anew on each read: the node list is narrowed with a test for a StoryCombatNode
    /// component, then each item is mapped to that component.
    /// </summary>
    public IList<StoryCombatNode> StoryCombatNodes
    {
        get
        {
            IList<StoryNode> selection = storyNodes.Select(
                n => n.GetComponent<StoryCombatNode>() != null);

            return selection.ConvertItems(n => n.GetComponent<StoryCombatNode>());
        }
    }

    #endregion Encapsulated fields



    #region Public methods

    /// <summary>
    /// List.Find gives the first node with a matching identifier, or null when none matches.
    /// </summary>
    public StoryNode GetNode(int nodeIdentifier)
    {
        return storyNodes.Find(node => node.Identifier == nodeIdentifier);
    }

    #endregion Public methods
}
