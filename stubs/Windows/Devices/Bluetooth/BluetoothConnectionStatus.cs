// Stand-in for WinRT's Windows.Devices.Bluetooth.BluetoothConnectionStatus.
namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1
    }
}
