// Stand-in for TextMeshPro's TMP_InputField: text raises onValueChanged when it changes; typing
// (EngineHost.Type) goes through inputValidator; onEndEdit at the end of an edit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        [SerializeField] TMP_InputValidator m_InputValidator;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value != m_Text)
                {
                    m_Text = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public TMP_InputValidator inputValidator { get => m_InputValidator; set => m_InputValidator = value; }

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        /// <summary>
        /// One typed character at the end of the text; a validator edits a copy of the text and the
        /// copy is kept when it accepts the character.
        /// </summary>
        internal void Append(char ch)
        {
            if (m_InputValidator == null)
            {
                text += ch;
                return;
            }
            string edited = m_Text;
            int pos = edited.Length;
            if (m_InputValidator.Validate(ref edited, ref pos, ch) != 0)
            {
                text = edited;
            }
        }
    }
}
