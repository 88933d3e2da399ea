// Stand-in for Unity's UI (Text, Image, Button) and events (UnityAction, UnityEvent).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>
        /// Only listeners added in code are called in this stub, unlike Unity, whose UnityEvent
        /// also calls persistent listeners set in the editor.
        /// </summary>
        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
