using Extensions.UnityEngine.EditorUtilities;
using System;

/// <summary>
/// An inspector friendly reorderable list specific to MoveInfo instances.
/// </summary>
[Serializable]
public class MoveInfoReorderableList : InspectorList<MoveInfo>
{

}
