// Stand-in for the Unity engine's UI: UnityEvent and UnityAction, pointer clicks delivered to
// IPointerClickHandler components, Button, Toggle, Text, Image, CanvasGroup, TextMeshPro texts
// and Analytics events (printed). State only; the host prints what is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Listeners set on the asset (by the host), copied with the object as the
        /// engine copies persistent calls; runtime listeners are not.</summary>
        protected List<Delegate> persistent = new List<Delegate>();
        protected List<Delegate> runtime = new List<Delegate>();

        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in persistent)
            {
                Object target = d.Target as Object, mapped;
                copy.persistent.Add(target != null && map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
            }
            return copy;
        }

        protected void Call(params object[] args)
        {
            foreach (Delegate d in persistent.Concat(runtime).ToList()) d.DynamicInvoke(args);
        }

        public void RemoveAllListeners() { runtime.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { runtime.Add(call); }
        public void RemoveListener(UnityAction call) { runtime.RemoveAll(d => d.Equals(call)); }
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void Invoke() { Call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { runtime.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { runtime.RemoveAll(d => d.Equals(call)); }
        public void Invoke(T0 arg0) { Call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        /// <summary>Host-side: a click on an object reaches each IPointerClickHandler on it while
        /// it is active.</summary>
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
                if (!(h is Behaviour) || ((Behaviour)h).isActiveAndEnabled) h.OnPointerClick(new PointerEventData());
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        internal bool Clickable
        {
            get
            {
                if (!interactable || !isActiveAndEnabled) return false;
                CanvasGroup g = GetComponentInParent<CanvasGroup>();
                // Only the nearest CanvasGroup is consulted. Unity's Selectable checks each group
                // up the chain until one that ignores parent groups.
                return g == null || g.interactable && g.blocksRaycasts;
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData) { if (Clickable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_isOn;
        public bool isOn { get { return m_isOn; } set { if (m_isOn == value) return; m_isOn = value; onValueChanged.Invoke(value); } }
        public void OnPointerClick(PointerEventData eventData) { if (Clickable) isOn = !isOn; }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        /// <summary>
        /// Image has no RequireComponent for RectTransform here, so on an object built with a plain
        /// Transform this gives null. Unity swaps in a RectTransform when a Graphic is added.
        /// </summary>
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Analytics events are printed on standard output.</summary>
    public static class Analytics
    {
        /// <summary>
        /// Prints the event instead of sending it and always returns Ok. Unity can also return
        /// other results, such as NotInitialized or AnalyticsDisabled.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }
    }
}
