// Stands in for the Unity engine's UI (namespace UnityEngine.UI): a toggle and a label, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Toggle
    {
        bool on;
        public readonly ToggleEvent onValueChanged = new ToggleEvent();

        // A new value calls the listeners with it; setting the value it has calls none.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent
        {
            readonly List<Action<bool>> listeners = new List<Action<bool>>();
            public void AddListener(Action<bool> listener) => listeners.Add(listener);
            internal void Invoke(bool value) => listeners.ForEach(listener => listener(value));
        }
    }

    public class Text
    {
        public string text;
    }
}
