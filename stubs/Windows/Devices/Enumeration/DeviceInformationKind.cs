// Stand-in for WinRT's Windows.Devices.Enumeration.DeviceInformationKind.
namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind
    {
        AssociationEndpoint = 5
    }
}
