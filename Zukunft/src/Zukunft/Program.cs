/*
 * Console bridge between two named pipes and a BleService. Events from the service are turned into
 * message strings by SendedCmdHelper and written to the output pipe. Messages read from the input
 * pipe are each handed to a new RecievedCmdHelper bound to the same service. The read loop runs
 * until either pipe reports it is disconnected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Pipes;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Security.Cryptography;
using System.Text.Json;


namespace Zukunft
{
    class Program
    {
        /// <summary>
        /// The pipe the server writes out is the one this process reads, and the reverse for the
        /// output pipe, which is why each name is paired with the opposite direction.
        /// </summary>
        const string PIPE_NAME_IN = "zble_serverout";
        const string PIPE_NAME_OUT = "zble_serverin";
        static Queue<string> connectQueue=new Queue<string>();
        static Queue<string> messageQueue=new Queue<string>();

        static void Main(string[] args)
        {
            System.Console.WriteLine("Hello World!");
            var pipeclient_write = new NamedPipeClient(PIPE_NAME_OUT, PipeDirection.Out);
            var pipeclient_read = new NamedPipeClient(PIPE_NAME_IN, PipeDirection.In);

            //BLE Service
            BleService ble = new BleService();

            SendedCmdHelper command = new SendedCmdHelper();

            // All handlers are attached before either pipe connects, and each one forwards through
            // the single output client.
            ble.Event_DeviceFounded += (string deviceId, string deviceName) =>
            {
                // Only named devices are logged, but every found device, including unnamed ones,
                // is forwarded to the pipe.
                if (!string.IsNullOrEmpty(deviceName))
                {
                    System.Console.WriteLine("Device found: " + deviceName + "," + deviceId);
                }
                string cmd= command.DeviceFound(deviceId, deviceName);
                pipeclient_write.SendMessage(cmd);
            };

            ble.Event_DeviceRemoved += (string deviceId) =>
            {
                if (!string.IsNullOrEmpty(deviceId))
                {
                    System.Console.WriteLine("Device removed:" + deviceId);
                }
                string cmd = command.DeviceRemove(deviceId);
                pipeclient_write.SendMessage(cmd);
            };

            ble.Event_DeviceConnected += (string deviceId) =>
            {
                System.Console.WriteLine("Connected:" + deviceId);
                string cmd = command.DeviceConnected(deviceId);
                pipeclient_write.SendMessage(cmd);
            };

            ble.Event_DeviceDisconnected += (string deviceId) =>
            {
                System.Console.WriteLine("Disconnected:" + deviceId);
                string cmd = command.DeviceDisconnected(deviceId);
                pipeclient_write.SendMessage(cmd);
            };

            ble.Event_CharacteristicChanged += (string deviceId, string characteristicId, byte[] data) =>
            {
                System.Console.WriteLine("Char changes:"+Convert.ToBase64String(data));
                string cmd = command.RegisteredValueChanged(deviceId, characteristicId,data);
                pipeclient_write.SendMessage(cmd);
            };

            // The output pipe is connected before the input pipe.
            pipeclient_write.Connect();
            pipeclient_read.Connect();


            System.Console.WriteLine("Named Pipe Created");

            while (pipeclient_read.isConnected && pipeclient_write.isConnected)
            {
                // Null or empty reads are skipped.
                var message = pipeclient_read.ReadMessage();

                if (!string.IsNullOrEmpty(message))
                {
                    System.Console.WriteLine(message);
                    // Each message gets its own helper, which is disposed right after parsing,
                    // while the single ble instance is shared across all messages.
                    using (var ble_cmd = new RecievedCmdHelper(ble))
                    {
                        ble_cmd.RecievedMsgParse(message);
                    }
                }

                // Sleeps 1 ms on every pass, including passes where nothing was read.
                Thread.Sleep(1);

            }
        }

    }

}
