using System;
using System.Collections.Generic;

namespace Bluetooth
{
    /// <summary>
    /// Turns rotation vector notifications (20 bytes, little-endian: uint32 time in ms, float32
    /// x, y, z, w) into rotations queued under the device's name.
    /// </summary>
    public class RotationDataParser : IBLEParser
    {
        public DataQueueByDevice<Rotation> dataQueue = new DataQueueByDevice<Rotation>();

        readonly string characteristicId;
        readonly Dictionary<string, string> deviceIdByName;

        public RotationDataParser(string characteristicId, Dictionary<string, string> deviceIdByName)
        {
            this.characteristicId = characteristicId;
            this.deviceIdByName = deviceIdByName;
        }

        public void Parse(BLEPackage package)
        {
            byte[] d = package.Data;
            if (package.CharacteristicId != characteristicId || d.Length < 20)
            {
                return;
            }
            foreach (var pair in deviceIdByName)
            {
                if (pair.Value == package.DeviceId)
                {
                    dataQueue.Enqueue(pair.Key, new Rotation(BitConverter.ToSingle(d, 4), BitConverter.ToSingle(d, 8),
                        BitConverter.ToSingle(d, 12), BitConverter.ToSingle(d, 16), BitConverter.ToUInt32(d, 0)));
                }
            }
        }
    }
}
