// Stand-in for WinRT's Windows.Devices.Bluetooth.BluetoothLEDevice, a simulated sensor's link.
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public class BluetoothLEDevice : IDisposable
    {
        private readonly Sensor sensor;

        private BluetoothLEDevice(Sensor sensor)
        {
            this.sensor = sensor;
            sensor.PoweredOff += OnPoweredOff;
        }

        public string DeviceId => sensor.Id;

        public BluetoothConnectionStatus ConnectionStatus { get; private set; }

        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        /// <summary>
        /// Null when no advertising sensor has this id.
        /// </summary>
        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            Sensor sensor = Sensor.Advertising.FirstOrDefault(s => s.Id == deviceId);
            return Task.FromResult(sensor == null ? null : new BluetoothLEDevice(sensor));
        }

        /// <summary>
        /// Asking for the services connects the link.
        /// </summary>
        public Task<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode)
        {
            if (!sensor.IsOn)
            {
                return Task.FromResult(new GattDeviceServicesResult(GattCommunicationStatus.Unreachable, new GattDeviceService[0]));
            }
            if (ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                ConnectionStatus = BluetoothConnectionStatus.Connected;
                sensor.IsLinked = true;
                Sensor.Post(() => ConnectionStatusChanged?.Invoke(this, null));
            }
            return Task.FromResult(new GattDeviceServicesResult(GattCommunicationStatus.Success, new[] { new GattDeviceService(sensor) }));
        }

        private void OnPoweredOff()
        {
            if (ConnectionStatus == BluetoothConnectionStatus.Connected)
            {
                ConnectionStatus = BluetoothConnectionStatus.Disconnected;
                ConnectionStatusChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Disposing only stops listening for power off, so the link stays connected and the sensor
        /// still counts as linked. In WinRT, closing the device lets the system drop the
        /// connection.
        /// </summary>
        public void Dispose()
        {
            sensor.PoweredOff -= OnPoweredOff;
        }
    }
}
