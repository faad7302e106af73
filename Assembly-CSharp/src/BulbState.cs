/// <summary>
/// What a segment's status bulb shows.
/// </summary>
public enum BulbState
{
    Connected,
    Connecting,
    LowBattery,
    Disconnected
}
