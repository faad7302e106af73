// Stand-in for Unity UI's Toggle: isOn raises onValueChanged when it changes; in an active
// ToggleGroup, turning one on turns the others off, and the last one on stays on unless the group
// allows switching off. A left click flips it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                Leave();
                m_Group = value;
                Join();
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value == m_IsOn)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && isActiveAndEnabled)
                {
                    if (value)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                    else if (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())
                    {
                        m_IsOn = true;
                        return;
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>
        /// Sets the state without raising onValueChanged.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value)
        {
            m_IsOn = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        void OnEnable() => Join();

        void OnDisable() => Leave();

        /// <summary>
        /// Only active toggles belong to their group; one that joins while on turns the others off.
        /// </summary>
        void Join()
        {
            if (m_Group != null && isActiveAndEnabled && !m_Group.toggles.Contains(this))
            {
                m_Group.toggles.Add(this);
                if (m_IsOn)
                {
                    m_Group.NotifyToggleOn(this);
                }
            }
        }

        void Leave() => m_Group?.toggles.Remove(this);
    }
}
