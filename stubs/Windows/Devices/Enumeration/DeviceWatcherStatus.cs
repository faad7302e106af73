// Stand-in for WinRT's Windows.Devices.Enumeration.DeviceWatcherStatus.
namespace Windows.Devices.Enumeration
{
    /// <summary>
    /// Unlike WinRT, this stub has no EnumerationCompleted, Stopping or Aborted state.
    /// </summary>
    public enum DeviceWatcherStatus
    {
        Created = 0,
        Started = 1,
        Stopped = 4
    }
}
