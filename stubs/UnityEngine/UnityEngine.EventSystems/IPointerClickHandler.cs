// Stand-in for Unity's IPointerClickHandler: called by EngineHost's pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
