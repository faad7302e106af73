// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success = 0,
        /// <summary>
        /// WinRT also defines ProtocolError and AccessDenied.
        /// </summary>
        Unreachable = 1
    }
}
