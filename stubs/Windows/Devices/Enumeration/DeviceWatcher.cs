// Stand-in for WinRT's Windows.Devices.Enumeration.DeviceWatcher, watching the simulated sensors.
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public class DeviceWatcher
    {
        private const string IS_CONNECTABLE = "System.Devices.Aep.Bluetooth.Le.IsConnectable";
        private readonly string[] properties;

        internal DeviceWatcher(IEnumerable<string> properties)
        {
            this.properties = properties.Distinct().ToArray();
        }

        public DeviceWatcherStatus Status { get; private set; }

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        /// <summary>
        /// No simulated sensor changes its properties, so this is never raised.
        /// </summary>
#pragma warning disable CS0067
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
#pragma warning restore CS0067
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        /// <summary>
        /// Added comes on a pool thread for each advertising sensor, with the requested properties
        /// (connectable while no link to it is connected, others unknown); Removed follows when
        /// one powers off.
        /// </summary>
        public void Start()
        {
            Status = DeviceWatcherStatus.Started;
            List<Sensor> sensors = Sensor.Advertising;
            foreach (Sensor sensor in sensors)
            {
                sensor.PoweredOff += () =>
                {
                    if (Status == DeviceWatcherStatus.Started)
                    {
                        Removed?.Invoke(this, new DeviceInformationUpdate(sensor.Id, new Dictionary<string, object>()));
                    }
                };
            }
            Sensor.Post(() =>
            {
                foreach (Sensor sensor in sensors.Where(s => s.IsOn && Status == DeviceWatcherStatus.Started))
                {
                    var values = properties.ToDictionary(p => p, p => p == IS_CONNECTABLE ? (object)!sensor.IsLinked : null);
                    Added?.Invoke(this, new DeviceInformation(sensor.Id, sensor.Name, values));
                }
            });
        }

        public void Stop()
        {
            Status = DeviceWatcherStatus.Stopped;
            Sensor.Post(() => Stopped?.Invoke(this, null));
        }
    }
}
