// Stand-in for Unity's UnityEvent: an event without arguments.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);

        public void RemoveListener(UnityAction call) => runtime.RemoveAll(d => d.Equals(call));

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
            {
                call();
            }
        }
    }
}
