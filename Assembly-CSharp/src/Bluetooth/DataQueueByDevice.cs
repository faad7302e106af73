using System.Collections.Generic;

namespace Bluetooth
{
    /// <summary>
    /// One first-in first-out queue per device name, safe to fill and drain from different
    /// threads.
    /// </summary>
    public class DataQueueByDevice<T>
    {
        readonly Dictionary<string, Queue<T>> queues = new Dictionary<string, Queue<T>>();

        public void Enqueue(string deviceName, T item)
        {
            lock (queues)
            {
                if (!queues.TryGetValue(deviceName, out var queue))
                {
                    queue = queues[deviceName] = new Queue<T>();
                }
                queue.Enqueue(item);
            }
        }

        public bool TryDequeue(string deviceName, out T item)
        {
            lock (queues)
            {
                if (queues.TryGetValue(deviceName, out var queue) && queue.Count > 0)
                {
                    item = queue.Dequeue();
                    return true;
                }
            }
            item = default;
            return false;
        }
    }
}
