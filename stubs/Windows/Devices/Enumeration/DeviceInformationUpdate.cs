// Stand-in for WinRT's Windows.Devices.Enumeration.DeviceInformationUpdate.
using System.Collections.Generic;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformationUpdate
    {
        internal DeviceInformationUpdate(string id, Dictionary<string, object> properties)
        {
            Id = id;
            Properties = properties;
        }

        public string Id { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }
    }
}
