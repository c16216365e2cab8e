// Stand-in for the Unity engine's UI: controls keep their state and call their listeners; nothing
// is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T arg)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener(arg);
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        /// <summary>
        /// A click reaches onClick only while the button is active and interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // This ignores eventData. Unity clicks only on the left pointer button.
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        private float current;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        /// <summary>
        /// Kept within minValue and maxValue, rounded when wholeNumbers is set; a change calls
        /// onValueChanged.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                var next = Math.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                {
                    next = MathF.Round(next);
                }
                if (next == current)
                {
                    return;
                }
                current = next;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Setting isOn calls no listener here, unlike Unity, which sends onValueChanged.
        /// </summary>
        public bool isOn { get; set; }
    }
}
