// Stand-in for Unity's UnityEvent<T0>: an event with one argument; a persistent listener may also
// take none.
namespace UnityEngine.Events
{
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);

        public void RemoveListener(UnityAction<T0> call) => runtime.RemoveAll(d => d.Equals(call));

        /// <summary>
        /// Stand-in only: inspector wiring that receives the argument.
        /// </summary>
        public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls())
            {
                if (call is UnityAction<T0> withArg)
                {
                    withArg(arg0);
                }
                else
                {
                    ((UnityAction)call)();
                }
            }
        }
    }
}
