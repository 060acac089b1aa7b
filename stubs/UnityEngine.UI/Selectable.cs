// Stand-in for UnityEngine.UI (engine not available here): Selectable, Button and Scrollbar.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only state and events are kept here, and nothing reacts to pointers. onClick fires only when
    /// code invokes it, whereas Unity's Button invokes it on a click or submit.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] protected bool m_Interactable = true;
        [SerializeField] protected Graphic m_TargetGraphic;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        // Unset, it is the Graphic on the same object.
        public Graphic targetGraphic
        {
            // Filled on first read here; Unity's getter returns the field as set and fills it from
            // the same object only in the editor's Reset.
            get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }
        public Image image { get { return targetGraphic as Image; } set { m_TargetGraphic = value; } }

        // interactable, and no enabled CanvasGroup above (or on) it forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] protected ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        public Direction direction;
        [SerializeField] protected float m_Value;
        [SerializeField] protected float m_Size = 0.2f;
        [SerializeField] protected int m_NumberOfSteps;
        [SerializeField] protected ScrollEvent m_OnValueChanged = new ScrollEvent();

        // 0..1, snapped to the steps when numberOfSteps > 1; setting a new value raises onValueChanged.
        public float value
        {
            get { float v = m_Value; if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1); return v; }
            set { Set(value, true); }
        }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value, true); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool notify)
        {
            float old = value;
            m_Value = Mathf.Clamp01(input);
            if (notify && value != old) m_OnValueChanged.Invoke(value);
        }
    }
}
