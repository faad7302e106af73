using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Enumeration;
using Windows.Foundation;

namespace Zukunft
{
    public partial class BleService
    {
        DeviceWatcher deviceWatcher;

        public delegate void _OnDeviceWatcherEvent(string deviceId, string name);
        public _OnDeviceWatcherEvent Event_DeviceFounded;
        public _OnDeviceEvent Event_DeviceRemoved;

        /// <summary>
        /// False when no watcher has been created yet.
        /// </summary>
        public bool IsScanningDevice => deviceWatcher?.Status == DeviceWatcherStatus.Started;
        public Windows.Devices.Enumeration.DeviceWatcherStatus Status { get { return this.deviceWatcher.Status; } }

        /// <summary>
        /// All three keys hold the same property name, so every lookup below reads the connectable
        /// flag.
        /// </summary>
        static string REQUEST_DEVICE_ADDRESS = "System.Devices.Aep.Bluetooth.Le.IsConnectable";
        static string REQUEST_ISCONNECTED = "System.Devices.Aep.Bluetooth.Le.IsConnectable";
        static string REQUEST_CONNECTABLE = "System.Devices.Aep.Bluetooth.Le.IsConnectable";

        List<DeviceInformation> FoundedDevices = new List<DeviceInformation>();

        /// <summary>
        /// Each call creates a new watcher and replaces the field. Events still arriving from an
        /// older watcher are then dropped by the sender checks.
        /// </summary>
        public void StartBleDeviceWatcher()
        {
            // Additional properties we would like about the device.
            // Property strings are documented here https://msdn.microsoft.com/en-us/library/windows/desktop/ff521659(v=vs.85).aspx
            string[] requestedProperties = { REQUEST_DEVICE_ADDRESS,REQUEST_ISCONNECTED, REQUEST_CONNECTABLE };
            // BT_Code: Example showing paired and non-paired in a single query.
            string aqsAllBluetoothLEDevices =
            "(System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\")";

            this.deviceWatcher = DeviceInformation.CreateWatcher(
                    aqsAllBluetoothLEDevices,
                    requestedProperties, DeviceInformationKind.AssociationEndpoint);

            // Register event handlers before starting the watcher.
            // Added, Updated and Removed are required to get all nearby devices
            deviceWatcher.Added += DeviceWatcher_Added;
            deviceWatcher.Updated += DeviceWatcher_Updated;
            deviceWatcher.Removed += DeviceWatcher_Removed;

            deviceWatcher.Stopped += DeviceWatcher_Stopped;

            // Start over with an empty collection.
            FoundedDevices.Clear();
            // The list is cleared before starting, so the new watcher's Added events rebuild it
            // from scratch.
            deviceWatcher.Start();
        }

        /// <summary>
        /// The handlers are detached before the stop, so DeviceWatcher_Stopped does not restart a
        /// watcher stopped on request.
        /// </summary>
        public void StopBleDeviceWatcher()
        {
            if (deviceWatcher != null)
            {
                deviceWatcher.Added -= DeviceWatcher_Added;
                deviceWatcher.Updated -= DeviceWatcher_Updated;
                deviceWatcher.Removed -= DeviceWatcher_Removed;
                deviceWatcher.Stopped -= DeviceWatcher_Stopped;
                deviceWatcher.Stop();
            }
        }

        private void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation deviceInfo)
        {
            // Watcher callbacks arrive on pool threads, and this lock serialises access to
            // FoundedDevices.
            lock (this)
            {
                // Protect against race condition if the task runs after the app stopped the deviceWatcher.
                if (sender == this.deviceWatcher)
                {
                    // Devices without a name are never tracked, so their later updates and
                    // removals are ignored.
                    if (!FoundedDevices.Contains(deviceInfo) && !string.IsNullOrEmpty(deviceInfo.Name))
                    {
                        // Monitor locks are re-entrant, so taking this lock again on the same
                        // thread does not block.
                        lock (this)
                        {
                            FoundedDevices.Add(deviceInfo);
                        }
                        // Non-connectable devices, and those whose flag is unknown, are still kept,
                        // so a later update can announce them once they become connectable.
                        bool isConnectable = (bool?)deviceInfo.Properties[REQUEST_CONNECTABLE] == true;

                        if (isConnectable)
                            Event_DeviceFounded?.Invoke(deviceInfo.Id, deviceInfo.Name);

                    }
                }
            }
        }

        private void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate deviceInfoUpdate)
        {
            lock (this)
            {
                // Protect against race condition if the task runs after the app stopped the deviceWatcher.
                if (sender == this.deviceWatcher)
                {
                    // Every entry with a matching id is updated, not just the first.
                    foreach (DeviceInformation devInfo in FoundedDevices)
                    {
                        if (devInfo.Id == deviceInfoUpdate.Id)
                        {
                            bool connectable = (bool?)devInfo.Properties[REQUEST_CONNECTABLE] == true;

                            devInfo.Update(deviceInfoUpdate);

                            bool newIsConnectable = (bool?)devInfo.Properties[REQUEST_CONNECTABLE] == true;
                            // Raised only when the flag goes from false to true. A true-to-true
                            // update raises nothing.
                            if (newIsConnectable == true && newIsConnectable != connectable)
                            {
                                Event_DeviceFounded?.Invoke(devInfo.Id, devInfo.Name);
                            }
                        }
                    }
                }
            }
        }

        private void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate deviceInfoUpdate)
        {
            lock (this)
            {
                // Protect against race condition if the task runs after the app stopped the deviceWatcher.
                if (sender == this.deviceWatcher)
                {
                    // Find the corresponding DeviceInformation in the collection and remove it
                    DeviceInformation removeDevInfo = null;
                    foreach (DeviceInformation devInfo in FoundedDevices)
                    {
                        if (devInfo.Id == deviceInfoUpdate.Id)
                        {
                            removeDevInfo = devInfo;
                            break;
                        }
                    }
                    // Removal is reported only for devices that were tracked, which means named
                    // ones.
                    if (removeDevInfo != null)
                    {
                        FoundedDevices.Remove(removeDevInfo);
                        Event_DeviceRemoved?.Invoke(deviceInfoUpdate.Id);
                    }
                }
            }
        }

        /// <summary>
        /// A stop from the current watcher leads to a fresh watcher being started. Its initial
        /// Added events report devices already present again.
        /// </summary>
        private void DeviceWatcher_Stopped(DeviceWatcher sender, object e)
        {
            // Protect against race condition if the task runs after the app stopped the deviceWatcher.
            if (sender == this.deviceWatcher)
            {
                this.StopBleDeviceWatcher();
                StartBleDeviceWatcher();
            }
        }
    }
}
