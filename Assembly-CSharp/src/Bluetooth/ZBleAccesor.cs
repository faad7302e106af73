using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using CustomLog;
using Zukunft;

namespace Bluetooth
{
    /// <summary>
    /// The app's end of the Bluetooth helper's pipes: commands go out on zble_serverout, events
    /// come in on zble_serverin and are read on a background thread, which also raises the events.
    /// </summary>
    public class ZBleAccesor : IbleAccesor
    {
        const string PIPE_NAME_OUT = "zble_serverout";
        const string PIPE_NAME_IN = "zble_serverin";

        public event Action<string> OnDeviceFound;
        public event Action<string> OnConnected;
        public event Action<string> OnDisconnected;
        public event Action<BLEPackage> OnCharacteristicChanged;

        readonly Dictionary<string, string> deviceIdByName;
        readonly NamedPipeServer pipeOut = new NamedPipeServer(PIPE_NAME_OUT);
        readonly NamedPipeServer pipeIn = new NamedPipeServer(PIPE_NAME_IN);
        bool isScanning;

        /// <summary>
        /// Serves both pipes without waiting for the helper; commands sent before it connects are
        /// lost.
        /// </summary>
        public ZBleAccesor(Dictionary<string, string> deviceIdByName)
        {
            this.deviceIdByName = deviceIdByName;
            pipeIn.OnConnected += () => new Thread(ReadEvents) { IsBackground = true }.Start();
            pipeIn.OpenNamedPipeServer();
            pipeOut.OpenNamedPipeServer();
        }

        public void StartBleDeviceWatcher()
        {
            isScanning = true;
            Send(new CommandBuilder().AddActionType("startscan"));
        }

        public void StopBleDeviceWatcher()
        {
            isScanning = false;
            Send(new CommandBuilder().AddActionType("stopscan"));
        }

        /// <summary>
        /// What was last asked, not what the helper reports.
        /// </summary>
        public bool IsScanningDevice()
        {
            return isScanning;
        }

        public void Connect(string deviceId, string serviceId, string[] characteristicIds)
        {
            Send(new CommandBuilder().AddActionType("connect").AddDeviceId(deviceId).AddServiceId(serviceId).AddCharIds(characteristicIds));
        }

        public void WriteData(string deviceId, string serviceId, string characteristicId, byte[] data)
        {
            Send(new CommandBuilder().AddActionType("writedata").AddDeviceId(deviceId).AddCharIds(new[] { characteristicId }).AddData(data));
        }

        /// <summary>
        /// Closing the pipes ends the helper, and with it the reading thread.
        /// </summary>
        public void SelfFinalize()
        {
            pipeOut.CloseNamedPipeServer();
            pipeIn.CloseNamedPipeServer();
        }

        /// <summary>
        /// Several threads send (scan, connect, battery requests), so one message is written at a
        /// time.
        /// </summary>
        void Send(CommandBuilder command)
        {
            lock (pipeOut)
            {
                pipeOut.SendMessage(command.Get());
            }
        }

        void ReadEvents()
        {
            while (pipeIn.IsConnected && pipeIn.ReadMessage(out string message))
            {
                try
                {
                    Handle(JsonSerializer.Deserialize<CommandObject>(message));
                }
                catch (Exception e)
                {
                    LoggerEx.LogException(e);
                }
            }
        }

        void Handle(CommandObject command)
        {
            string name = deviceIdByName.FirstOrDefault(pair => pair.Value == command.deviceId).Key;
            switch (command.actionType)
            {
                case "founded":
                    deviceIdByName[command.args[0]] = command.deviceId;
                    OnDeviceFound?.Invoke(command.args[0]);
                    break;
                case "connected" when name != null:
                    OnConnected?.Invoke(name);
                    break;
                case "disconnected" when name != null:
                    OnDisconnected?.Invoke(name);
                    break;
                case "registered":
                    OnCharacteristicChanged?.Invoke(new BLEPackage(command.deviceId, command.characteristicIds[0], Convert.FromBase64String(command.data)));
                    break;
            }
        }
    }
}
