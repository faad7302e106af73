using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

namespace Zukunft
{
    public partial class BleService
    {
        public delegate void _OnCharacteristicChanged(string deviceId, string characteristicId, byte[] data);
        public _OnCharacteristicChanged Event_CharacteristicChanged;

        public delegate void _OnDeviceEvent(string deviceId);
        public _OnDeviceEvent Event_DeviceConnected;
        public _OnDeviceEvent Event_DeviceDisconnected;

        private Dictionary<string, BleDevice> bleDevicesById;

        public void Connect(string deviceId, string serviceId, string[] characteristicId)
        {
            try
            {
                if (bleDevicesById == null)
                {
                    bleDevicesById = new Dictionary<string, BleDevice>();
                }

                var myDev = new BleDevice(deviceId, serviceId, characteristicId);

                // Connecting runs on a background task, so this returns before the device is
                // connected. Success is reported later through Event_DeviceConnected; a failure,
                // or an exception from the connect, through Event_DeviceDisconnected.
                Task.Factory.StartNew(async () =>
                {
                    Boolean isConnected = await myDev.Connect().ContinueWith(connect => connect.Status == TaskStatus.RanToCompletion && connect.Result);
                    if (isConnected)
                    {
                        RegisteredDeviceEvents(myDev, deviceId);
                    }
                    else
                    {
                        Event_DeviceDisconnected?.Invoke(deviceId);
                    }
                });
            }
            catch (System.Exception ex)
            {
            }
        }

        public void Write(string deviceId, string characteristicId, byte[] buf)
        {
            // Only devices whose connection finished and were registered can be written to. Other
            // ids are ignored without notice. Connections finish on other threads, so the map is
            // read under the lock they store under.
            lock (this)
            if (bleDevicesById != null && bleDevicesById.ContainsKey(deviceId))
            {
                BleDevice dev = bleDevicesById[deviceId];
                Task.Factory.StartNew(async () => { await dev.WriteValue(characteristicId, buf, true); });
            }
        }

        /// <summary>
        /// Only Connected and Disconnected raise events, keyed by the runtime DeviceId of the
        /// sender.
        /// </summary>
        void OnConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            try
            {
                if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                {
                    Event_DeviceDisconnected?.Invoke(sender.DeviceId);
                }
                if (sender.ConnectionStatus == BluetoothConnectionStatus.Connected)
                {
                    Event_DeviceConnected?.Invoke(sender.DeviceId);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Status and value handlers are attached before the device is stored and announced. That
        /// way no change after the announcement is missed.
        /// </summary>
        void RegisteredDeviceEvents(BleDevice myDev, string deviceId)
        {
            myDev.bluetoothLeDevice.ConnectionStatusChanged += OnConnectionStatusChanged;

            // Forwards this device's notifications to the service-level event.
            myDev.Event_CharacteristicChanged += (string deviceId, string charId, byte[] data) =>
            {
                Event_CharacteristicChanged(deviceId, charId, data);
            };
            foreach (var item in myDev.registeredCharByCharId)
            {
                item.Value.ValueChanged += myDev.OnCharacteristicChanged;
            }

            // Connecting again to the same id replaces the earlier entry, whose link is released
            // so its events stop.
            lock (this)
            if (bleDevicesById.ContainsKey(deviceId))
            {
                bleDevicesById[deviceId].bluetoothLeDevice.ConnectionStatusChanged -= OnConnectionStatusChanged;
                bleDevicesById[deviceId].devService.Dispose();
                bleDevicesById[deviceId].bluetoothLeDevice.Dispose();
                bleDevicesById[deviceId] = myDev;
            }
            else
            {
                bleDevicesById.Add(deviceId, myDev);
            }

            Event_DeviceConnected?.Invoke(deviceId);
        }


    }
}
