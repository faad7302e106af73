// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattWriteOption.
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattWriteOption
    {
        WriteWithResponse = 0,
        WriteWithoutResponse = 1
    }
}
