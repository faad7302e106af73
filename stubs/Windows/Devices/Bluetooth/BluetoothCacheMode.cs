// Stand-in for WinRT's Windows.Devices.Bluetooth.BluetoothCacheMode.
namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode
    {
        Cached = 0,
        Uncached = 1
    }
}
