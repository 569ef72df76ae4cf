// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and its event system
// (UnityEngine.EventSystems): widgets keep their values; nothing is drawn or hit-tested.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.UI
{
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
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour { }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        float maxField = 1f, valueField;

        public float maxValue { get { return maxField; } set { maxField = value; Set(valueField); } }
        // Kept within [0, maxValue].
        public float value { get { return valueField; } set { Set(value); } }

        void Set(float input) { valueField = Mathf.Clamp(input, 0f, maxField); }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int valueField;
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;

        // As in Unity: kept within the options, ignored when there are none; a change shows the new option.
        public int value
        {
            get { return valueField; }
            set
            {
                if (value == valueField || options.Count == 0) return;
                valueField = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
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
    // No hit test is made: no pointer is ever over a UI object.
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        // pointerId -1 is the mouse; a touch uses its fingerId.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
