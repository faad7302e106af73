// Stand-in for Unity's PointerEventData: which button and where.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
        }

        /// <summary>
        /// eventSystem is ignored; Unity stores it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }
    }
}
