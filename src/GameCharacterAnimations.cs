/*
 * Asset grouping six animation clips for a character: two idles, forward and backward movement,
 * crouching and jumping. Each is set in the inspector and only read through getters, which return
 * the assigned clip as is, so an empty slot gives null.
 */
using Extensions.Attributes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewGameCharacterAnimations", menuName = "Game character animations")]
public class GameCharacterAnimations : ScriptableObject
{
    [SerializeField]
    AnimationClip mainIdle;
    [SerializeField]
    AnimationClip secondaryIdle;
    [SerializeField]
    AnimationClip moveForward;
    [SerializeField]
    AnimationClip moveBackward;
    [SerializeField]
    AnimationClip crouching;
    [SerializeField]
    AnimationClip jumping;

    public AnimationClip MainIdle
    {
        get { return mainIdle; }
    }

    public AnimationClip SecondaryIdle
    {
        get { return secondaryIdle; }
    }

    public AnimationClip MoveBackward
    {
        get { return moveBackward; }
    }

    public AnimationClip MoveForward
    {
        get { return moveForward; }
    }

    public AnimationClip Crouching
    {
        get { return crouching; }
    }

    public AnimationClip Jumping
    {
        get { return jumping; }
    }
}
