/*
 * ScriptableObject type whose Awake and Update bodies are empty.
 */
using UnityEngine;

public class StoryChapterSO : ScriptableObject
{
    void Awake()
    {
        
    }

    void Update()
    {
        
    }
}
