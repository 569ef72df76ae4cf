// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and its event system
// (UnityEngine.EventSystems): widgets keep their values and fire their events; nothing is drawn or hit-tested.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float minField, maxField = 1f, valueField;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return minField; } set { minField = value; Set(valueField); } }
        public float maxValue { get { return maxField; } set { maxField = value; Set(valueField); } }
        // Kept within [minValue, maxValue]; a change fires onValueChanged.
        public float value { get { return valueField; } set { Set(value); } }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, minField, maxField);
            if (clamped == valueField) return;
            valueField = clamped;
            onValueChanged.Invoke(valueField);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int valueField;
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        // As in Unity: kept within the options, ignored when there are none; a change shows the new option and
        // fires onValueChanged.
        public int value
        {
            get { return valueField; }
            set
            {
                if (value == valueField || options.Count == 0) return;
                valueField = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(valueField);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null && valueField < options.Count) captionText.text = options[valueField].text;
        }
    }

    public class ScrollRect : Behaviour
    {
        public float horizontalNormalizedPosition;
    }
}

namespace UnityEngine.EventSystems
{
    // Answers whether a pointer is over a UI object from a flag the host sets (no hit test is made).
    public class EventSystem
    {
        static EventSystem instance;
        static readonly HashSet<int> pointersOverUI = new HashSet<int>();

        public static EventSystem current
        {
            get { return instance ?? (instance = new EventSystem()); }
            set { instance = value; }
        }

        // pointerId -1 is the mouse; a touch uses its fingerId.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId) { return pointersOverUI.Contains(pointerId); }

        // Host: the mouse (-1) or a finger is over (or off) a UI object.
        public static void SetPointerOverGameObject(bool over, int pointerId = -1)
        {
            if (over) pointersOverUI.Add(pointerId);
            else pointersOverUI.Remove(pointerId);
        }

        internal static void Reset()
        {
            instance = null;
            pointersOverUI.Clear();
        }
    }
}
