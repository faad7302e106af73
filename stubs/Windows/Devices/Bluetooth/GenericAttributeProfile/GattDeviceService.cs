// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService: the
// simulated sensor's service.
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.Advertisement;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattDeviceService : IDisposable
    {
        private const GattCharacteristicProperties WRITE_NOTIFY = GattCharacteristicProperties.Write | GattCharacteristicProperties.Notify;
        private readonly Sensor sensor;
        private readonly GattCharacteristic[] characteristics;

        /// <summary>
        /// Control point, testing point, raw 6DOF and rotation vector, short ids 1 to 4.
        /// </summary>
        internal GattDeviceService(Sensor sensor)
        {
            this.sensor = sensor;
            characteristics = new[] { WRITE_NOTIFY, WRITE_NOTIFY, GattCharacteristicProperties.Notify, GattCharacteristicProperties.Notify }
                .Select((properties, i) => new GattCharacteristic(sensor, Sensor.Uuid(i + 1), properties))
                .ToArray();
        }

        public Guid Uuid => Sensor.Uuid(0x1822);

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync()
        {
            var status = sensor.IsOn ? GattCommunicationStatus.Success : GattCommunicationStatus.Unreachable;
            return Task.FromResult(new GattCharacteristicsResult(status, characteristics));
        }

        /// <summary>
        /// Closing the service ends its notifications.
        /// </summary>
        public void Dispose()
        {
            // Only notifications stop here, and the characteristics stay usable afterwards. WinRT
            // closes the service instead, and later calls through it fail.
            foreach (var characteristic in characteristics)
            {
                characteristic.IsNotifying = false;
            }
        }
    }
}
