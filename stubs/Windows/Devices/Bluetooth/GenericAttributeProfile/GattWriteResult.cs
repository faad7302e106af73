// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattWriteResult.
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattWriteResult
    {
        internal GattWriteResult(GattCommunicationStatus status)
        {
            Status = status;
        }

        public GattCommunicationStatus Status { get; }
    }
}
