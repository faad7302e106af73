// Stand-in for Unity UI's Selectable: a control that can be interactable and selected.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public bool IsInteractable() => m_Interactable;

        /// <summary>
        /// Makes this the EventSystem's selected object.
        /// </summary>
        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }
}
