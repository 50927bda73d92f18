// Stand-in for the Unity engine (UnityEngine.UI): graphics, selectables and layout components that keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public virtual void SetNativeSize()
        {
        }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        // No font here: an estimate with full-width characters one em wide, others 0.55 em, and
        // lines 1.15 em high, wrapped at the rect's width.
        public float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (string line in m_Text.Split('\n'))
                {
                    w = Math.Max(w, Width(line));
                }
                return w;
            }
        }

        public float preferredHeight
        {
            get
            {
                float box = rectTransform.rect.width;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    lines += box > 0f ? Math.Max(1, (int)Math.Ceiling(Width(line) / box)) : 1;
                }
                return lines * fontSize * 1.15f;
            }
        }

        float Width(string line)
        {
            float w = 0f;
            foreach (char c in line)
            {
                w += c >= '\u2E80' ? fontSize : fontSize * 0.55f;
            }
            return w;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public float preferredHeight { get { return sprite != null ? sprite.rect.height : 0f; } }

        public override void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        public bool interactable = true;

        public virtual bool IsInteractable()
        {
            return interactable;
        }

        // Pressing a selectable selects it, as the input module does.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            onValueChanged.Invoke(m_IsOn);
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup old = m_Group;
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (newGroup != old && m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        protected virtual void OnEnable()
        {
            SetToggleGroup(m_Group, false);
        }

        protected virtual void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle t)
        {
            if (!m_Toggles.Contains(t))
            {
                m_Toggles.Add(t);
            }
        }

        internal void UnregisterToggle(Toggle t)
        {
            m_Toggles.Remove(t);
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }

        // As Unity: without allowSwitchOff one toggle of the group is kept on.
        protected virtual void Start()
        {
            EnsureValidState();
        }

        protected virtual void OnEnable()
        {
            EnsureValidState();
        }

        void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string m_Text = "";

        // Setting text fires onValueChanged (not onEndEdit), as in Unity.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v != m_Text)
                {
                    m_Text = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (m_Value != v)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value != v)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Mathf.Clamp01(value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public bool horizontal = true;
        public bool vertical = true;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 spacing;
        public TextAnchor childAlignment;
    }
}
