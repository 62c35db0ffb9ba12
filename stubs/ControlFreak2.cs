// Stand-in for the ControlFreak2 touch controls (not rebuilt): shows or hides the touch canvas.
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        public static InputRig activeRig = new InputRig();
    }

    public class InputRig
    {
        public void ShowOrHideTouchControls(bool show, bool noAnimation)
        {
            foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
                if (go.name == "CF2-Canvas") go.SetActive(show);
        }
    }
}
