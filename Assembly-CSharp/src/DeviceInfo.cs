/// <summary>
/// Connection state and battery of the sensors, kept by the sensor handler per device id.
/// </summary>
public static class DeviceInfo
{
    public enum ConnectStatus
    {
        disconnect,
        connecting,
        connected
    }

    public class DeviceInfoData
    {
        public string Name { get; }
        public string Id { get; }
        public ConnectStatus Status { get; private set; }
        /// <summary>
        /// Battery in percent, 0 to 100.
        /// </summary>
        public double Power { get; private set; }

        public DeviceInfoData(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public void SetStatus(ConnectStatus status)
        {
            Status = status;
        }

        public void SetPower(double power)
        {
            Power = power;
        }
    }
}
