using UnityEngine;

/// <summary>
/// Shows a count by switching on its first children and switching off the rest.
/// </summary>
public class ChildEnabler : MonoBehaviour
{
    public void SetEnabledChildCount(int count)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i < count);
        }
    }
}
