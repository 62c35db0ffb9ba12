using UnityEngine;

/// <summary>
/// A MonoBehaviour script that depicts a node, with which player can
/// enter combat with certain enemy.
/// </summary>
public sealed class StoryCombatNode : StoryNode
{
    #region Public fields

    /// <summary>
    /// These are set in the inspector only and exposed read-only.
    /// </summary>
    [Header("Combat node fields")]
    [SerializeField]
    int enemyIdentifier;
    [SerializeField]
    int enemyLevel;
    [SerializeField]
    bool isFinal;
    /// <summary>
    /// Returns enemy(character) identifier that must be cached.
    /// </summary>
    public int EnemyIdentifier { get { return enemyIdentifier; } }
    /// <summary>
    /// A level of enemy that player's characters will face if they'll 
    /// enter battle. 
    /// </summary>
    public int EnemyLevel { get { return enemyLevel; } }
    /// <summary>
    /// This enemy is final
    /// </summary>
    public bool IsFinal { get { return isFinal; } }
    #endregion Public fields

    #region Private fields

    bool isCleared;

    #endregion Private fields
}
