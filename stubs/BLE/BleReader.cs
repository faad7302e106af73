// Stand-in for the native Bluetooth LE plug-in's reader: there is no adapter, so no package ever
// reaches the parsers.
using System;

namespace Bluetooth
{
    public class BleReader : IDisposable
    {
        public bool IsPolling { get; private set; }

        public void AddParser(IBLEParser parser)
        {
        }

        public void StartPollingData() => IsPolling = true;

        public void StopPollingData() => IsPolling = false;

        public void Dispose() => IsPolling = false;
    }
}
