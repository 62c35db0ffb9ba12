/*
 * Scene component for a story chapter screen that turns battle and retreat button actions into C#
 * events for other code to handle.
 */
using Extensions.System.Colections;
using System.Collections.Generic;
using UnityEngine;

public class StoryChapterSceneManager : MonoBehaviour
{
    #region Public fields

    [SerializeField]
    TeamPanel teamPanel;

    /// <summary>
    /// Both events start with an empty handler, so invoking them is valid even with no subscribers.
    /// </summary>
    public event System.Action OnRetreatButtonPress = () => { };
    public event System.Action OnBattleButtonPress = () => { };

    #endregion Public fields

    #region Private fields

    [SerializeField]
    List<StoryNode> storyNodes;

    #endregion Private fields



    #region Mono-behaviour

    void Awake()
    {
        
    }

    void OnDestroy()
    {
        
    }

    #endregion Mono-behaviour



    #region Public methods

    public void BattleButtonAction()
    {
        OnBattleButtonPress.Invoke();
    }

    public void RetreatButtonAction()
    {
        OnRetreatButtonPress.Invoke();
    }

    #endregion Public methods
}
