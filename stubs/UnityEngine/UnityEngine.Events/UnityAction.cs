// Stand-in for Unity's UnityAction: a listener of a UnityEvent.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
