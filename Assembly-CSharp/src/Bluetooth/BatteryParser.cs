using System.Collections.Generic;

namespace Bluetooth
{
    /// <summary>
    /// Reads the control point's battery reply, 0D then the percent, into the device's info.
    /// </summary>
    public class BatteryParser : IBLEParser
    {
        const byte BATTERY_REPLY = 0x0D;

        readonly string characteristicId;
        readonly Dictionary<string, DeviceInfo.DeviceInfoData> deviceInfoById;

        public BatteryParser(string characteristicId, Dictionary<string, DeviceInfo.DeviceInfoData> deviceInfoById)
        {
            this.characteristicId = characteristicId;
            this.deviceInfoById = deviceInfoById;
        }

        public void Parse(BLEPackage package)
        {
            byte[] d = package.Data;
            if (package.CharacteristicId == characteristicId && d.Length >= 2 && d[0] == BATTERY_REPLY
                && deviceInfoById.TryGetValue(package.DeviceId, out var info))
            {
                info.SetPower(d[1]);
            }
        }
    }
}
