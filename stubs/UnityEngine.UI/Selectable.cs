// Stand-in for UnityEngine.UI's Selectable, Button and Slider (Unity UI package), written for this project. The host taps a Button (onClick.Invoke) and drags a Slider (value).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // A property: listeners are added by code at run time and are not copied by Instantiate.
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        // The range the value is kept in; a prefab may set another (the HUD's XP bar runs 0..100).
        internal float minValue = 0f;
        internal float maxValue = 1f;
        internal float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = value < minValue ? minValue : (value > maxValue ? maxValue : value); }
        }
    }
}
