// Stand-in for the sensors in radio range: those that BLE_DEVICES lists as comma-separated
// name:battery, simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Windows.Devices.Bluetooth.Advertisement
{
    /// <summary>
    /// A simulated sensor; it advertises from the first look at BLE_DEVICES until powered off.
    /// </summary>
    internal class Sensor
    {
        private static readonly object radio = new object();
        private static string listed;
        private static List<Sensor> all = new List<Sensor>();
        private readonly DateTime poweredOn = DateTime.UtcNow;

        internal readonly string Id;
        internal readonly string Name;
        internal readonly byte Battery;
        internal bool IsOn = true;
        /// <summary>
        /// A link to it is connected; only power off ends one here.
        /// </summary>
        internal bool IsLinked;
        internal event Action PoweredOff;

        private Sensor(string name, byte battery)
        {
            // The address is the name's FNV-1a hash, so a sensor keeps its id across runs.
            ulong hash = 14695981039346656037;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 1099511628211;
            }
            Id = "BluetoothLE#BluetoothLE0c:54:15:00:00:01-" + string.Join(":", Enumerable.Range(0, 6).Select(i => ((byte)(hash >> 8 * i)).ToString("x2")));
            Name = name;
            Battery = battery;
        }

        /// <summary>
        /// The sensors still on. A new value of BLE_DEVICES brings a new set, all on.
        /// </summary>
        internal static List<Sensor> Advertising
        {
            get
            {
                lock (radio)
                {
                    string value = Environment.GetEnvironmentVariable("BLE_DEVICES") ?? "";
                    if (value != listed)
                    {
                        listed = value;
                        all = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(entry => entry.Split(':'))
                            .Select(pair => new Sensor(pair[0].Trim(), byte.Parse(pair[1])))
                            .ToList();
                    }
                    return all.Where(s => s.IsOn).ToList();
                }
            }
        }

        internal uint Uptime => (uint)(DateTime.UtcNow - poweredOn).TotalMilliseconds;

        internal static Guid Uuid(int shortId) => new Guid($"a55c{shortId:x4}-d988-4167-b1aa-967ba734ede6");

        /// <summary>
        /// Events of the stack are raised one at a time, as one radio delivers them.
        /// </summary>
        internal static void Raise(Action action)
        {
            lock (radio)
            {
                action();
            }
        }

        internal static void Post(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ => Raise(action));
        }

        internal void PowerOff()
        {
            IsOn = false;
            Post(() => PoweredOff?.Invoke());
        }
    }
}
