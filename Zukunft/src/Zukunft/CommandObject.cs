/*
 * Builds JSON command strings. CommandObject is the serialized shape, and CommandBuilder collects
 * fields through chained Add calls and then produces the text with Get. Byte payloads are carried
 * as Base64 in data.
 */
using Windows.Devices.Bluetooth;
using System.Text.Json;

namespace Zukunft
{
    public class CommandObject
    {
        public string actionType { get; set; }

        public string deviceId { get; set; }

        public string serviceId { get; set; }

        public string[] characteristicIds { get; set; }

        public string[] args { get; set; }

        /// <summary>
        /// Base64 text, as produced by CommandBuilder.AddData.
        /// </summary>
        public string data { get; set; }

    }


    public class CommandBuilder
    {
        string actionType;
        string deviceId;
        string serviceId;
        string[] characteristicIds;
        string[] args;
        string data;
        public CommandBuilder AddActionType(string actionType)
        {
            try
            {
                this.actionType = actionType;
                return this;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }
        public CommandBuilder AddDeviceId(string deviceId)
        {
            try
            {
                this.deviceId = deviceId;
                return this;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }

        public CommandBuilder AddServiceId(string serviceId)
        {
            try
            {
                this.serviceId = serviceId;
                return this;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }
        public CommandBuilder AddCharIds(string[] charIds)
        {
            try
            {
                this.characteristicIds = charIds;
                return this;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// Converts the bytes to Base64, e.g. {1,2,3} becomes "AQID". A null buf makes Convert
        /// throw, and that surfaces here as a plain System.Exception with the same message.
        /// </summary>
        public CommandBuilder AddData(byte[] buf)
        {
            try
            {
                this.data = System.Convert.ToBase64String(buf);
                return this;
            }
            catch(System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }


        }

        public CommandBuilder AddArgs(string[] args)
        {
            try
            {
                this.args = args;
                return this;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }


        /// <summary>
        /// Copies the collected fields into a new CommandObject; the builder is unchanged, so Get
        /// can be called again. IgnoreNullValues leaves out unset fields, so a builder given only
        /// an action type and a device id yields just those two properties. Property names stay
        /// exactly as declared because no naming policy is set.
        /// </summary>
        public string Get()
        {
            var obj = new CommandObject();
            obj.actionType = actionType;
            obj.deviceId = deviceId;
            obj.serviceId = serviceId;
            obj.characteristicIds = characteristicIds;
            obj.args = args;
            obj.data = data;
            JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions();
            jsonSerializerOptions.IgnoreNullValues = true;
            return JsonSerializer.Serialize(obj, jsonSerializerOptions);
        }

    }


}
