using System;

namespace Bluetooth
{
    /// <summary>
    /// Access to the Bluetooth LE stack; devices are reported by name, packages by device id.
    /// Events may come from any thread.
    /// </summary>
    public interface IbleAccesor
    {
        event Action<string> OnDeviceFound;
        event Action<string> OnConnected;
        event Action<string> OnDisconnected;
        event Action<BLEPackage> OnCharacteristicChanged;

        void StartBleDeviceWatcher();
        void StopBleDeviceWatcher();
        bool IsScanningDevice();
        void Connect(string deviceId, string serviceId, string[] characteristicIds);
        void WriteData(string deviceId, string serviceId, string characteristicId, byte[] data);
        void SelfFinalize();
    }
}
