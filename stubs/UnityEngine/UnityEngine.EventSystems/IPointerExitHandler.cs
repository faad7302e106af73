// Stand-in for Unity's IPointerExitHandler: called by EngineHost's pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
