/*
 * Manages one Bluetooth LE device for a single GATT service and a list of characteristic UUID
 * strings. Connect runs three steps in a fixed order: reopen the device by id, pick the service,
 * then subscribe to each matching characteristic and record it in registeredCharByCharId.
 * WriteValue sends bytes only to characteristics in that registry. OnCharacteristicChanged uses
 * interlockByCharId as a per-characteristic busy flag and forwards the received bytes through
 * Event_CharacteristicChanged. Connect stops at the first step that reports false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using System.Threading;

namespace Zukunft
{
    public class BleDevice
    {
        string deviceId;
        string serviceId;
        /// <summary>
        /// Each entry is compared exactly against a characteristic's Uuid.ToString(), so its case
        /// and format must match that output.
        /// </summary>
        string[] characteristicId;


        public delegate void _OnCharacteristicChanged(string deviceId, string characteristicId, byte[] data);
        /// <summary>
        /// Public multicast field; handlers receive this instance's deviceId, the characteristic
        /// UUID string and a fresh copy of the value bytes.
        /// </summary>
        public _OnCharacteristicChanged Event_CharacteristicChanged;

        public BluetoothLEDevice bluetoothLeDevice = null;
        public GattDeviceService devService;

        /// <summary>
        /// Handoff between SyncCharacteristic, subscribe_my_characteristics and
        /// AddValueChangedHandler; it is set immediately before each subscribe call and holds the
        /// last characteristic matched.
        /// </summary>
        private GattCharacteristic selectedCharacteristic;

        const int E_DEVICE_NOT_AVAILABLE = unchecked((int)0x800710df); // HRESULT_FROM_WIN32(ERROR_DEVICE_NOT_AVAILABLE)
        const int E_BLUETOOTH_ATT_WRITE_NOT_PERMITTED = unchecked((int)0x80650003);
        const int E_BLUETOOTH_ATT_INVALID_PDU = unchecked((int)0x80650004);
        const int E_ACCESSDENIED = unchecked((int)0x80070005);


        /// <summary>
        /// Keys are characteristic UUID strings; the first characteristic registered under a key is
        /// kept and later ones are ignored.
        /// </summary>
        public Dictionary<string, GattCharacteristic> registeredCharByCharId = new Dictionary<string, GattCharacteristic>();
        /// <summary>
        /// Per-characteristic flag, 0 when idle and 1 while a change callback is running; its
        /// entries are added and cleared together with registeredCharByCharId.
        /// </summary>
        Dictionary<string, int> interlockByCharId = new Dictionary<string, int>();

        public BleDevice(string id, string serviceId, string[] characteristicId)
        {
            deviceId = id;
            this.serviceId = serviceId;
            this.characteristicId = characteristicId;
        }


        /// <summary>
        /// The order is required: SyncService reads bluetoothLeDevice and SyncCharacteristic reads
        /// devService. On an early false, the handles already opened stay in place until the next
        /// Connect disposes them.
        /// </summary>
        public async Task<bool> Connect()
        {
            if (!await SyncDevice()) return false;
            if (!await SyncService()) return false;
            if (!await SyncCharacteristic()) return false;
            return true;
        }

        async Task<bool> SyncDevice()
        {

            try
            {
                // Old handles and registrations are dropped before reopening, so a reconnect does
                // not keep characteristics from a disposed service.
                this.devService?.Dispose();
                this.bluetoothLeDevice?.Dispose();
                registeredCharByCharId.Clear();
                interlockByCharId.Clear();

                // A null result, meaning the id did not resolve, becomes false. Only the
                // device-not-available HRESULT is caught; any other exception propagates out of
                // Connect.
                bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(deviceId);

                if (bluetoothLeDevice == null)
                {
                    return false;
                }
            }
            catch (Exception ex) when (ex.HResult == E_DEVICE_NOT_AVAILABLE)
            {
                return false;
            }
            return true;
        }

        async Task<bool> SyncService()
        {

            try
            {
                // Uncached queries the device itself rather than the system's cached service list.
                var result = await bluetoothLeDevice.GetGattServicesAsync(BluetoothCacheMode.Uncached);

                if (result.Status == GattCommunicationStatus.Success)
                {
                    bool hasSelectedService = false;
                    foreach (var service in result.Services)
                    {
                        string serviceId = service.Uuid.ToString();
                        // Exact string match, first hit wins; a serviceId in upper case or braces
                        // never matches. The services not chosen are released.
                        if (serviceId == this.serviceId && !hasSelectedService)
                        {
                            hasSelectedService = true;
                            this.devService = service;
                            continue;
                        }
                        service.Dispose();
                    }
                    if (!hasSelectedService)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        async Task<bool> SyncCharacteristic()
        {
            try
            {
                var result = await this.devService.GetCharacteristicsAsync();

                if (result.Status == GattCommunicationStatus.Success)
                {
                    // Characteristics are matched against every configured id. Ids that match
                    // nothing are skipped silently, and Connect can still return true. A
                    // duplicated id subscribes twice, but the registry records the characteristic
                    // once.
                    foreach (var item in result.Characteristics)
                    {
                        foreach (string s in characteristicId)
                        {
                            if (item.Uuid.ToString() == s)
                            {
                                this.selectedCharacteristic = item;
                                // One failed subscription aborts the whole step; characteristics
                                // already registered stay in the dictionaries.
                                if (await subscribe_my_characteristics(s) == false)
                                {
                                    return false;
                                }
                                // Each match adds a 300 ms pause, so three matching
                                // characteristics add about 0.9 s to Connect.
                                await Task.Delay(300);
                            }
                        }
                    }

                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works on selectedCharacteristic, which the caller must set first; charId is its UUID
        /// string and becomes the registration key.
        /// </summary>
        async Task<bool> subscribe_my_characteristics(string charId) 
        {
            try
            {
                var _prop = this.selectedCharacteristic.CharacteristicProperties;

                // A characteristic that supports both Notify and Indicate gets two descriptor
                // writes, Notify first and then Indicate, while registration happens only once.
                if (_prop.HasFlag(GattCharacteristicProperties.Notify))
                {
                    var value = GattClientCharacteristicConfigurationDescriptorValue.Notify;
                    var status = await selectedCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(value);
                    if (status == GattCommunicationStatus.Success)
                    {
                        AddValueChangedHandler(charId);
                    }
                    else
                    {
                        return false;
                    }

                }
                if (_prop.HasFlag(GattCharacteristicProperties.Indicate))
                {
                    var value = GattClientCharacteristicConfigurationDescriptorValue.Indicate;
                    var status = await selectedCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(value);
                    if (status == GattCommunicationStatus.Success)
                    {
                        AddValueChangedHandler(charId);
                    }
                    else
                    {
                        return false;
                    }
                }
                // Characteristics that are only readable or writable are registered without a
                // descriptor write so WriteValue can reach them. A characteristic with none of the
                // checked flags is not registered, yet the method still returns true.
                if (_prop.HasFlag(GattCharacteristicProperties.Read) || _prop.HasFlag(GattCharacteristicProperties.Write) || _prop.HasFlag(GattCharacteristicProperties.WriteWithoutResponse))
                {
                    AddValueChangedHandler(charId);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Registers selectedCharacteristic under charId and seeds its flag at 0; a key that is
        /// already present is left unchanged.
        /// </summary>
        public void AddValueChangedHandler(string charId)
        {
            if (!registeredCharByCharId.ContainsKey(charId))
            {
                registeredCharByCharId.Add(charId, this.selectedCharacteristic);  
                interlockByCharId.Add(charId, 0);
            }
        }

        public void OnCharacteristicChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            string charId = sender.Uuid.ToString();
            // GetValueRefOrNullRef returns a reference into the dictionary's own storage, so the
            // Interlocked calls act on the stored value. It returns a null ref when charId is not
            // registered, and that event is ignored.
            ref int interlock = ref CollectionsMarshal.GetValueRefOrNullRef(interlockByCharId, charId);
            // Exchange returns the previous value, so only the caller that changes 0 to 1
            // proceeds. A change that arrives while a handler is running sees 1 and is dropped
            // rather than queued.
            if (!Unsafe.IsNullRef(ref interlock) && Interlocked.Exchange(ref interlock, 1) == 0)
            { 
                // Exceptions from the copy or from handlers are swallowed so the reset below
                // always runs; without it the flag would stay at 1 and every later value would be
                // dropped.
                try
                {
                    CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out byte[] data);
                    Event_CharacteristicChanged?.Invoke(deviceId, sender.Uuid.ToString(), data);
                }
                catch (Exception)
                {
                }
                Interlocked.Exchange(ref interlock, 0);
            }
        }

        /// <summary>
        /// Returns true only when charId is registered and the device reports Success. An unknown
        /// id, a failed status and any exception all give false. withResponse chooses between
        /// acknowledged and unacknowledged writes.
        /// </summary>
        public async Task<bool> WriteValue(string charId, byte[] data, bool withResponse)
        {
            try
            {
                GattWriteOption option = GattWriteOption.WriteWithoutResponse;
                if (withResponse)
                {
                    option = GattWriteOption.WriteWithResponse;
                }

                // DataWriter packs the byte array into the IBuffer that the GATT write needs;
                // DetachBuffer hands that buffer over from the writer.
                var writer = new DataWriter();
                writer.WriteBytes(data);
                var valueBuffer = writer.DetachBuffer();


                if (registeredCharByCharId.ContainsKey(charId))
                {
                    var result = await registeredCharByCharId[charId].WriteValueWithResultAsync(valueBuffer, option);
                    if (result.Status == GattCommunicationStatus.Success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }


    }


}
