// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceServicesResult.
using System.Collections.Generic;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
        {
            Status = status;
            Services = services;
        }

        public GattCommunicationStatus Status { get; }

        public IReadOnlyList<GattDeviceService> Services { get; }
    }
}
