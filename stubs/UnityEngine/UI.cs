// Stand-in of the Unity engine: Canvas, CanvasGroup and the UnityEngine.UI components. They keep their state and fire
// their events; nothing is drawn. Button and Toggle react to pointer clicks as Unity's do.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        private string m_Text = "";
        /// <summary>As in Unity, setting the text of a destroyed Text throws.</summary>
        public string text { get { return m_Text; } set { Alive(); m_Text = value; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>The Image on the same object (Unity: the target graphic).</summary>
        public Image image { get { return GetComponent<Image>(); } }
        /// <summary>
        /// Only the component's own interactable counts here. Unity's Selectable also turns
        /// non-interactable when a CanvasGroup above it has interactable off.
        /// </summary>
        internal bool Usable { get { return isActiveAndEnabled && interactable; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) onClick.Invoke();
        }
    }

    /// <summary>A new isOn fires onValueChanged; in a ToggleGroup one stays on (the others are turned off first).</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                bool grouped = group != null && isActiveAndEnabled && group.isActiveAndEnabled;
                if (grouped && !value && !group.allowSwitchOff && !group.Others(this).Any(t => t.m_IsOn)) return;
                if (grouped && value) foreach (Toggle t in group.Others(this).Where(t => t.m_IsOn).ToArray()) t.Set(false);
                Set(value);
            }
        }

        private void Set(bool value)
        {
            m_IsOn = value;
            onValueChanged.Invoke(value);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        internal System.Collections.Generic.IEnumerable<Toggle> Others(Toggle toggle)
        {
            return Scene.All(true).Select(go => go.GetComponent<Toggle>())
                .Where(t => t != null && t != toggle && t.group == this && t.isActiveAndEnabled);
        }
    }

    /// <summary>value is clamped to minValue..maxValue; a new value fires onValueChanged.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue here leaves value as it is. In Unity those setters clamp
        /// value to the new range again and fire onValueChanged if it moves.
        /// </summary>
        public float minValue;
        public float maxValue = 1;
        public RectTransform fillRect;
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>A new text fires onValueChanged; the player loop's `type` also fires onEndEdit.</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        internal string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// This is a plain stored number and nothing scrolls. In Unity it is worked out from the
        /// content's position, and setting it moves the content.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : MonoBehaviour { }
}
