/*
 * Builds the outgoing notification strings that report BLE events: a device found, removed,
 * connected or disconnected, and a value change on a registered characteristic. Each event method
 * starts a fresh CommandBuilder, sets the action type from the constants below plus that event's
 * fields, and returns the builder's Get result. The helper therefore keeps no state between calls.
 */
using System;
using System.Text.Json;

namespace Zukunft
{
    class SendedCmdHelper : IDisposable
    {
        private const string ACTION_FOUNDED = "founded";
        private const string ACTION_REMOVED = "removed";
        private const string ACTION_CONNECTED = "connected";
        private const string ACTION_DISCONNECTED = "disconnected";
        private const string ACTION_REGISTERED = "registered";

        /// <summary>
        /// The device name travels as the single entry of the args array.
        /// </summary>
        public string DeviceFound(string deviceId, string deviceName)
        {
            return new CommandBuilder()
                   .AddActionType(ACTION_FOUNDED)
                   .AddDeviceId(deviceId)
                   .AddArgs(new[] { deviceName })
                   .Get();
        }

        public string DeviceRemove(string deviceId)
        {
            return new CommandBuilder()
                    .AddActionType(ACTION_REMOVED)
                    .AddDeviceId(deviceId)
                    .Get();
        }
        public string DeviceConnected(string deviceId)
        {
            return new CommandBuilder()
                   .AddActionType(ACTION_CONNECTED)
                   .AddDeviceId(deviceId)
                   .Get();
        }

        public string DeviceDisconnected(string deviceId)
        {
            return new CommandBuilder()
                   .AddActionType(ACTION_DISCONNECTED)
                   .AddDeviceId(deviceId)
                   .Get();
        }

        /// <summary>
        /// The characteristic id is wrapped in a one-element array, and the raw bytes are handed to
        /// the builder unchanged.
        /// </summary>
        public string RegisteredValueChanged(string deviceId, string characteristicId, byte[] data)
        {
            return new CommandBuilder()
                   .AddActionType(ACTION_REGISTERED)
                   .AddDeviceId(deviceId)
                   .AddCharIds(new[] { characteristicId })
                   .AddData(data)
                   .Get();
        }

        /// <summary>
        /// There is nothing to release here, since the class holds no fields.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
