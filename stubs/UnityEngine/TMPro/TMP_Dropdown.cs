// Stand-in for TextMeshPro's TMP_Dropdown: value raises onValueChanged when it changes.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                // Unlike TextMeshPro's, this setter does not clamp value to the option range.
                if (value != m_Value)
                {
                    m_Value = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
    }
}
