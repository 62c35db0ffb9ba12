/*
 * Class attribute carrying a name and a persistence flag, also reported on subclasses since
 * Inherited is true.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class PrefabAttribute : Attribute
{
    public readonly string Name;
    public readonly bool Persistent;

    public PrefabAttribute(string name, bool persistent)
    {
        Name = name;
        Persistent = persistent;
    }

    /// <summary>
    /// Persistent defaults to false.
    /// </summary>
    public PrefabAttribute(string name)
    {
        Name = name;
        Persistent = false;
    }
}
