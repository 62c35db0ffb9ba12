/*
 * The saved level and experience of one unlocked character.
 */
using System;

[Serializable]
public class PersistentCharacterData
{
    public int identifier;
    public int level;
    public int experience;
}
