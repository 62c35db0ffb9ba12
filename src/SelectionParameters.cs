using UnityEngine;

/// <summary>
/// Where a character model stands when it is shown in a menu.
/// </summary>
public class SelectionParameters : MonoBehaviour
{
    public Vector3 position;
    public Vector3 rotation;
}
