// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattClientCharacteristicConfigurationDescriptorValue.
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None = 0,
        Notify = 1,
        Indicate = 2
    }
}
