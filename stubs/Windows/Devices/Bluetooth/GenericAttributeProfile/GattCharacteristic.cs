// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristic: one
// characteristic of a simulated sensor.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattCharacteristic
    {
        private static readonly byte[] BATTERY_REQUEST = { 0x0D, 0x00 };
        private static readonly byte[] POWER_OFF = { 0x0A, 0xF1, 0x00 };
        private readonly Sensor sensor;
        internal bool IsNotifying;

        internal GattCharacteristic(Sensor sensor, Guid uuid, GattCharacteristicProperties properties)
        {
            this.sensor = sensor;
            Uuid = uuid;
            CharacteristicProperties = properties;
        }

        public Guid Uuid { get; }

        public GattCharacteristicProperties CharacteristicProperties { get; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Turning notifications on for the raw 6DOF data or the rotation vector starts its stream.
        /// </summary>
        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            if (!sensor.IsOn)
            {
                return Task.FromResult(GattCommunicationStatus.Unreachable);
            }
            bool wasNotifying = IsNotifying;
            IsNotifying = clientCharacteristicConfigurationDescriptorValue != GattClientCharacteristicConfigurationDescriptorValue.None;
            if (IsNotifying && !wasNotifying && (Uuid == Sensor.Uuid(3) || Uuid == Sensor.Uuid(4)))
            {
                Task.Run(Stream);
            }
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        /// <summary>
        /// Every 20 ms, little-endian: uint32 timestamp ms, then for the rotation vector float32 x, y,
        /// z, w of a unit quaternion turning about z at 30 degrees a second; for the raw 6DOF data
        /// float32 accel x, y, z (gravity along z) and gyro x, y, z (that turn about z).
        /// </summary>
        private async Task Stream()
        {
            while (IsNotifying && sensor.IsOn)
            {
                uint time = sensor.Uptime;
                double halfAngle = time * Math.PI / 12000;
                var stream = new MemoryStream();
                var writer = new BinaryWriter(stream);
                writer.Write(time);
                foreach (float value in Uuid == Sensor.Uuid(3) ? new[] { 0f, 0f, 1f, 0f, 0f, 30f } : new[] { 0f, 0f, (float)Math.Sin(halfAngle), (float)Math.Cos(halfAngle) })
                {
                    writer.Write(value);
                }
                Sensor.Raise(() => Notify(stream.ToArray()));
                await Task.Delay(20);
            }
        }

        private void Notify(byte[] value)
        {
            if (IsNotifying && sensor.IsOn)
            {
                ValueChanged?.Invoke(this, new GattValueChangedEventArgs(new Storage.Streams.Buffer(value)));
            }
        }

        /// <summary>
        /// The control point answers a battery request with a notification; the testing point
        /// powers the sensor off. A sensor that is off is Unreachable.
        /// </summary>
        public Task<GattWriteResult> WriteValueWithResultAsync(IBuffer value, GattWriteOption writeOption)
        {
            if (!sensor.IsOn)
            {
                return Task.FromResult(new GattWriteResult(GattCommunicationStatus.Unreachable));
            }
            byte[] bytes = ((Storage.Streams.Buffer)value).Bytes;
            if (Uuid == Sensor.Uuid(1) && bytes.SequenceEqual(BATTERY_REQUEST))
            {
                Sensor.Post(() => Notify(new byte[] { 0x0D, sensor.Battery }));
            }
            if (Uuid == Sensor.Uuid(2) && bytes.SequenceEqual(POWER_OFF))
            {
                sensor.PowerOff();
            }
            return Task.FromResult(new GattWriteResult(GattCommunicationStatus.Success));
        }
    }
}
