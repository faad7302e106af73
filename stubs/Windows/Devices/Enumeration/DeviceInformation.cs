// Stand-in for WinRT's Windows.Devices.Enumeration.DeviceInformation.
using System.Collections.Generic;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformation
    {
        private readonly Dictionary<string, object> properties;

        internal DeviceInformation(string id, string name, Dictionary<string, object> properties)
        {
            Id = id;
            Name = name;
            this.properties = properties;
        }

        public string Id { get; }

        public string Name { get; }

        public IReadOnlyDictionary<string, object> Properties => properties;

        /// <summary>
        /// Every simulated device is a Bluetooth LE association endpoint, so the filter and kind
        /// select them all.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            return new DeviceWatcher(additionalProperties);
        }

        /// <summary>
        /// Properties in the update replace or join those held.
        /// </summary>
        public void Update(DeviceInformationUpdate updateInfo)
        {
            foreach (var property in updateInfo.Properties)
            {
                properties[property.Key] = property.Value;
            }
        }
    }
}
