// Stand-in for Unity's IPointerEnterHandler: called by EngineHost's pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
