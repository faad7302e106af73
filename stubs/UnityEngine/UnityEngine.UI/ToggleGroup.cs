// Stand-in for Unity UI's ToggleGroup: at most one of its active toggles on.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);

        /// <summary>
        /// Unlike Unity, which throws, a toggle outside the group passes unchecked.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }
    }
}
