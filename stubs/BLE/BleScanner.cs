// Stand-in for the native Bluetooth LE plug-in's scanner: there is no adapter, so a scan finds
// nothing.
using System;

namespace Bluetooth
{
    public class BleScanner : IDisposable
    {
        public event Action<string, string> OnDeviceFounded { add { } remove { } }

        public bool IsScanning { get; private set; }

        public void StartScanning() => IsScanning = true;

        public void StopScanning() => IsScanning = false;

        public void Dispose() => IsScanning = false;
    }
}
