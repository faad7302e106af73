/*
 * Turns incoming JSON command text into calls on a BLE service. Each message is deserialized into
 * a CommandObject, and its actionType picks one of four service operations. Failures never leave
 * the parse method; they are written to the console instead.
 */
using System;
using System.Text.Json;

namespace Zukunft
{
    public class RecievedCmdHelper : IDisposable
    {
        private BleService bleService;

        private const string ACTION_START_SCAN = "startscan";
        private const string ACTION_STOP_SCAN = "stopscan";
        private const string ACTION_CONNECT = "connect";
        private const string ACTION_WRITEDATA = "writedata";

        public RecievedCmdHelper(BleService bleService)
        {
            this.bleService = bleService;
        }

        public void RecievedMsgParse(string message)
        {
            try
            {
                // A message that is not JSON is reported as such; any other failure below, such as
                // null fields or base64 errors, is reported with its own message.
                CommandObject command = JsonSerializer.Deserialize<CommandObject>(message);

                // actionType is matched exactly, case included, against the constants above. A
                // value that matches none of them is ignored with no console output.
                switch (command.actionType)
                {
                    case ACTION_START_SCAN:
                        Console.WriteLine("Start device watcher");
                        bleService.StartBleDeviceWatcher();
                        break;

                    case ACTION_STOP_SCAN:
                        Console.WriteLine("Stop device watcher");
                        bleService.StopBleDeviceWatcher();
                        break;

                    case ACTION_CONNECT:
                        Console.WriteLine("Connect device:" + command.deviceId);
                        // The deviceId, serviceId and characteristicIds fields are handed to the
                        // service as they arrive.
                        bleService.Connect(command.deviceId, command.serviceId, command.characteristicIds);
                        break;

                    case ACTION_WRITEDATA:

                        Console.WriteLine("Write message");
                        // Only the first characteristic id is used, and data must be base64 text:
                        // for example "AQI=" decodes to the two bytes 1 and 2. An empty or null id
                        // list, or invalid base64, throws and is reported by the general catch.
                        bleService.Write(command.deviceId, command.characteristicIds[0], Convert.FromBase64String(command.data));
                        break;
                }
            }
            catch (JsonException)
            {
                Console.WriteLine("Message format is not json");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Command failed: " + ex.Message);
            }
        }

        public void Dispose()
        {
            // After disposal any further command throws inside the try and is reported as
            // failed.
            bleService = null;
        }
    }
}
