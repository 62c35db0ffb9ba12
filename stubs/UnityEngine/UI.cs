// Stand-in for Unity's UI, events and TextMeshPro (not rebuilt): plain components that hold what a screen shows.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call set in the data (scene or prefab): serialized, so Instantiate copies and remaps it.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;

        // With no argument of its own, a call on an event with a value gets that value.
        internal void Invoke(object value = null)
        {
            foreach (var c in (target as GameObject ?? ((Component)target).gameObject).GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethod(methodName);
                var p = m?.GetParameters();
                if (m == null) continue;
                m.Invoke(c, p.Length == 0 ? null : new[] { argument == null ? value : Convert.ChangeType(argument, p[0].ParameterType) });
                return;
            }
        }
    }

    // Runtime listeners (not serialized, not copied by Instantiate) and persistent calls.
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        public List<PersistentCall> persistentCalls = new();
        protected readonly List<TAction> calls = new();
        public void AddListener(TAction call) => calls.Add(call);
        public void RemoveListener(TAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var c in calls.ToArray()) c(); persistentCalls.ForEach(p => p.Invoke()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); persistentCalls.ForEach(p => p.Invoke(arg0)); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Midline, MidlineLeft, MidlineRight }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TextAlignmentOptions alignment;
    }
}
