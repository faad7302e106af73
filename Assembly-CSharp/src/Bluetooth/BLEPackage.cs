namespace Bluetooth
{
    /// <summary>
    /// One notification: the bytes a device sent on one characteristic.
    /// </summary>
    public class BLEPackage
    {
        public string DeviceId { get; }
        public string CharacteristicId { get; }
        public byte[] Data { get; }

        public BLEPackage(string deviceId, string characteristicId, byte[] data)
        {
            DeviceId = deviceId;
            CharacteristicId = characteristicId;
            Data = data;
        }
    }
}
