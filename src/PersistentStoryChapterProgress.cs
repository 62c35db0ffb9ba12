using System;

[Serializable]
public class PersistentStoryChapterProgress
{
    public int chapterIdentifier;
    /// <summary>
    /// True when every node of the chapter was traversed.
    /// </summary>
    public bool completedInFull;
}
