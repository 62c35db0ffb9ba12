using Extensions.UnityEngine.UI;
using UnityEngine;

/// <summary>
/// The hidden cheats panel of the menu scene; no cheats are defined in it yet.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CheatController : MonoBehaviour
{
    public void Show()
    {
        GetComponent<CanvasGroup>().ShowAndActivate();
    }
}
