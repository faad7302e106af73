// Stand-in for the native Bluetooth LE plug-in that the earlier SensorHandler calls: there is no
// adapter, so connects fail, writes go nowhere and no device ever disconnects.
namespace Bluetooth
{
    public static class BLE
    {
        public static bool Connect(string deviceId, string serviceId, string[] characteristicIds) => false;

        public static void WritePackage(string deviceId, string serviceId, string characteristicId, byte[] data)
        {
        }

        public static void WritePackage_Block(string deviceId, string serviceId, string characteristicId, byte[] data)
        {
        }

        public static bool ScanDisconnectedDevices(out string deviceName)
        {
            deviceName = null;
            return false;
        }

        public static void Close()
        {
        }
    }
}
