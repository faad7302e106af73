using System;
using System.Collections.Generic;

namespace Bluetooth
{
    /// <summary>
    /// Turns raw 6DOF notifications (28 bytes, little-endian: uint32 time in ms, float32 accel x,
    /// y, z, gyro x, y, z) into samples queued under the device's name.
    /// </summary>
    public class Raw6DOFDataParser : IBLEParser
    {
        public DataQueueByDevice<Raw6DOF> dataQueue = new DataQueueByDevice<Raw6DOF>();

        readonly string characteristicId;
        readonly Dictionary<string, string> deviceIdByName;

        public Raw6DOFDataParser(string characteristicId, Dictionary<string, string> deviceIdByName)
        {
            this.characteristicId = characteristicId;
            this.deviceIdByName = deviceIdByName;
        }

        public void Parse(BLEPackage package)
        {
            byte[] d = package.Data;
            if (package.CharacteristicId != characteristicId || d.Length < 28)
            {
                return;
            }
            foreach (var pair in deviceIdByName)
            {
                if (pair.Value == package.DeviceId)
                {
                    dataQueue.Enqueue(pair.Key, new Raw6DOF(BitConverter.ToSingle(d, 4), BitConverter.ToSingle(d, 8),
                        BitConverter.ToSingle(d, 12), BitConverter.ToSingle(d, 16), BitConverter.ToSingle(d, 20),
                        BitConverter.ToSingle(d, 24), BitConverter.ToUInt32(d, 0)));
                }
            }
        }
    }
}
