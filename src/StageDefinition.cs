/*
 * Asset describing a stage: its prefab, screenshot, music, lighting and physics limits.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Stage Definition", fileName = "NewStageDefinition")]
public class StageDefinition : ScriptableObject
{
    public GameObject prefab;

    [Header("Media")]
    public Texture2D screenshot;
    public AudioClip music;

    [Header("Lighting")]
    public Material skybox;
    public Color ambientLightColor;

    [Header("Physics")]
    public float leftBoundary = -38;
    public float rightBoundary = 38;
    public float groundFriction = 100;
}
