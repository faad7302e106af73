using Bluetooth;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
using UnityEngine;
using System.Linq;

//
// 定義說明:
//     資料流程分為
//      1. Device : 藍芽偵測到該角度Sensor後即加入此類別之次列
//      2. Connected : 經使用者手動連接後即加入此狀態表列
//
//  主要提供 PowerOff所有已連線裝置之handler  
//           StartScanningDevice 開始掃描裝置, 僅接受 Angleasy / Kapture 開頭裝置
//           ConnectDevice  加入需要連線之 Queue
//
// 主要消化BleAccesor事件:
//    1.OnDeviceFound -> CheckSupportDevice , 檢查是否為 Angleasy 或 Kapture 裝置
//    2.OnConnected -> SetOnConnected, OnDisconnected -> SetOnDisconnected
//    3.OnCharacteristicChanged -> ParseData, 收到資料後 設定 Device資訊 Parser Rotation 與 Raw6DOF
//
public class SensorHandler_new : IDisposable
{
    #region define
    // Angleeasy ble define

    private const string LOG_TAG = "[SensorHandler] ";

    /// <summary>
    /// The main service and all four characteristic UUIDs differ only in the first block. Every
    /// Connect and WriteData call in this class uses this service.
    /// </summary>
    private const string SERVICE_ANGLEASY_MAIN = "a55c1822-d988-4167-b1aa-967ba734ede6";
    private const string CHARACTER_CONTROL_POINT = "a55c0001-d988-4167-b1aa-967ba734ede6";
    private const string CHARACTER_TESTING_POINT = "a55c0002-d988-4167-b1aa-967ba734ede6";
    private const string CHARACTER_RAW_6DOF_DATA = "a55c0003-d988-4167-b1aa-967ba734ede6";
    private const string CHARACTER_ROTATION_VECTOR = "a55c0004-d988-4167-b1aa-967ba734ede6";

    private const string DEVICE_PREFIX_ANGLEEASY = "Angleasy";
    private const string DEVICE_PREFIX_KAPTURE = "Kapture";

    /// <summary>
    /// this value(int) is the request battery time(millisecond ~~)
    /// </summary>
    private const int BATTERY_REQUEST_INTERVAL = 1000;
    /// <summary>
    /// this delegate is for device founded/connected/disconnected
    /// </summary>
    public delegate void OnDeviceEvent(string deviceName);
    #endregion
    #region event
    /// <summary>
    /// this event gives you a device when a device is founded , the type is string(device's name , not a uid)
    /// </summary>
    public event OnDeviceEvent OnDeviceFounded;
    /// <summary>
    /// this event gives you a device when a device is connected , the type is string(device's name , not a uid)
    /// </summary>
    public event OnDeviceEvent OnDeviceConnected;
    /// <summary>
    /// this event gives you a device when a device is disconnected , the type is string(device's name , not a uid)
    /// </summary>
    public event OnDeviceEvent OnDeviceDisconnected;

    #endregion

    public bool IsPollingSensorData = true;

    #region object 
    private object locker_deviceId = new System.Object();
    private object locker_deviceInfo = new System.Object();
    private object locker_connectdevice = new System.Object();
    private object locker_connected = new System.Object();
    #endregion

    #region var
    private List<string> _connectedlist = new List<string>();

    private Dictionary<string, string> _deviceIdByName = new Dictionary<string, string>();

    private Dictionary<string, DeviceInfo.DeviceInfoData> _deviceInfoById = new Dictionary<string, DeviceInfo.DeviceInfoData>();
    #endregion

    #region properties
    /// <summary>
    /// Get Connected Devices' name
    /// </summary>
    public List<string> ConnectedList
    {
        // The lock covers only fetching the reference. This class adds to, removes from, clears
        // and iterates the list under locker_connected.
        get
        {
            lock (locker_connected)
            {
                return this._connectedlist;
            }
        }
        private set
        {
            lock (locker_connected)
            {
               this._connectedlist = value;
            }
        }
    }
    /// <summary>
    /// return DeviceName and Id
    /// </summary>
    public Dictionary<string, string> DeviceIdByName
    {
        get
        {
            lock (locker_deviceId)
            {
                return this._deviceIdByName;
            }
        }
        private set
        {
            lock (locker_deviceId)
            {
                this._deviceIdByName = value;
            }
        }
    }

    public bool IsBluetoothScanning { get => bleAccesor.IsScanningDevice(); }
    public DataQueueByDevice<Rotation> RotationQueue { get => rotationParser.dataQueue; }
    public DataQueueByDevice<Raw6DOF> RawDataQueue { get => rawDataParser.dataQueue; }
    private Dictionary<string, DeviceInfo.DeviceInfoData> DeviceInfoById
    {
        get
        {
            lock (locker_deviceInfo)
            {
                return this._deviceInfoById;
            }
        }
        set
        {
            lock (locker_deviceInfo)
            {
                this._deviceInfoById = value;
            }
        }
    }

    #endregion

    private Queue<string> devicesWaitingForConnect = new Queue<string>();
    private IbleAccesor bleAccesor;
    private Thread connectThread;
    private Thread readingBatteryThread;
    private List<IBLEParser> parsers;
    private RotationDataParser rotationParser;
    private Raw6DOFDataParser rawDataParser;
    private BatteryParser batteryParser;

    public SensorHandler_new()
    {
        //init BLE Accesor and register BLE Accesor event 
        bleAccesor = new ZBleAccesor(DeviceIdByName);
        // The handler methods below run when the accessor raises these events. They index
        // DeviceIdByName directly, so a name missing from it throws.
        bleAccesor.OnDeviceFound += CheckSupportDevice;
        bleAccesor.OnConnected += SetOnConnected;
        bleAccesor.OnDisconnected += SetOnDisconnected;
        bleAccesor.OnCharacteristicChanged += ParseData;

        // rotation + raw + battery parser 
        parsers = new List<IBLEParser>();
        // The same DeviceIdByName instance goes to the accessor and the two data parsers. The
        // battery parser gets DeviceInfoById instead.
        rotationParser = new RotationDataParser(CHARACTER_ROTATION_VECTOR, DeviceIdByName);
        rawDataParser = new Raw6DOFDataParser(CHARACTER_RAW_6DOF_DATA, DeviceIdByName);
        batteryParser = new BatteryParser(CHARACTER_CONTROL_POINT, DeviceInfoById);

        parsers.Add(rotationParser);
        parsers.Add(rawDataParser);
        parsers.Add(batteryParser);
    }


    public void StartScanningDevice()
    {
        UnityEngine.Debug.Log(LOG_TAG + "Start scanning...");
        bleAccesor.StartBleDeviceWatcher();
    }
    public void StopScanningDevice()
    {
        UnityEngine.Debug.Log(LOG_TAG + "Stop scanning...");
        bleAccesor.StopBleDeviceWatcher();
    }

    /// <summary>
    /// non-defined function 
    /// </summary>
    [Obsolete]
    public void StartPollingData()
    {
        UnityEngine.Debug.LogWarning("Function non-defined");
    }
    /// <summary>
    /// non-defined function 
    /// </summary>
    [Obsolete]
    public void StopPollingData()
    {
        UnityEngine.Debug.LogWarning("Function non-defined");
    }
    /// <summary>
    /// set auto connect on
    /// </summary>
    public void EnableAutoConnect()
    {
        // Each call adds one more subscription. Calling it twice enqueues every found device
        // twice.
        OnDeviceFounded += ConnectDevice;
    }
    /// <summary>
    /// set auto connect off
    /// </summary>
    public void DisableAutoConnect()
    {
        OnDeviceFounded -= ConnectDevice;
    }

    /// <summary>
    /// connect to certain device (put a device into the queue , then it will connect one by one ) 
    /// </summary>
    /// <param name="deviceName"></param>
    public void ConnectDevice(string deviceName)
    {
        // The lock keeps this enqueue apart from the dequeue on the connect thread.
        lock (locker_connectdevice)
        {
            devicesWaitingForConnect.Enqueue(deviceName);
        }

        // Only one connect thread is started at a time. A running thread picks up the new entry
        // because it checks the queue, and ends, under the same lock.
        lock (locker_connectdevice)
        if (connectThread == null || !connectThread.IsAlive)
        {
            connectThread = new Thread(ConnectQueuedDevices);
            connectThread.Start();
        }

    }
    /// <summary>
    /// connect all devices in Queue
    /// </summary>
    private void ConnectQueuedDevices()
    {
        UnityEngine.Debug.Log(LOG_TAG + "ConnectQueuedDevices Start");
        // The thread runs until the queue is empty. Devices queued meanwhile are handled by this
        // same thread.
        while (true)
        {

            string dequeueDevice;

            lock (locker_connectdevice)
            {
                if (devicesWaitingForConnect.Count == 0) { connectThread = null; break; }
                dequeueDevice = devicesWaitingForConnect.Dequeue();
            }

            // A name that is already connected is only logged. Otherwise it must be in
            // DeviceIdByName and its id in DeviceInfoById (added by CheckSupportDevice), or the
            // indexer throws on this thread.
            if (ConnectedList.Contains(dequeueDevice) == false)
            {
                string Id = DeviceIdByName[dequeueDevice];
                DeviceInfoById[Id].SetStatus(DeviceInfo.ConnectStatus.connecting);
                // All four characteristics are passed to Connect, so both data parsers get
                // their notifications.
                var subscribeCharacters = new string[] { CHARACTER_CONTROL_POINT, CHARACTER_TESTING_POINT, CHARACTER_RAW_6DOF_DATA, CHARACTER_ROTATION_VECTOR };
                bleAccesor.Connect(Id, SERVICE_ANGLEASY_MAIN, subscribeCharacters);
            }
            else
            {
                UnityEngine.Debug.Log(LOG_TAG + dequeueDevice + " Repeat");
            }
            // Waits 100 ms between successive Connect calls.
            Thread.Sleep(100);
        }

        UnityEngine.Debug.Log(LOG_TAG + "ConnectQueuedDevices End");
    }
    /// <summary>
    /// power off all devices in Connected List
    /// </summary>
    public void PowerOff_All()
    {
        // Only names with a known id get the command. After that, every known device is marked
        // disconnected and the list is emptied without waiting for disconnect events.
        lock (locker_connected)
        foreach (string name in ConnectedList)
        {
            if (DeviceIdByName.ContainsKey(name))
            {
                PowerOff(name);
            }
        }
        foreach (var d in DeviceInfoById)
        {
            d.Value.SetStatus(DeviceInfo.ConnectStatus.disconnect);
        }
        lock (locker_connected) { ConnectedList.Clear(); }
    }
    /// <summary>
    /// power off the certain device
    /// </summary>
    public void PowerOff(string deviceName)
    {
        string id = DeviceIdByName[deviceName];
        // This three-byte command goes to the testing characteristic, not to the control point.
        var buffer = new byte[] { 0x0a, 0xf1, 0x00 };
        bleAccesor.WriteData(id, SERVICE_ANGLEASY_MAIN, CHARACTER_TESTING_POINT, buffer);
    }

    /// <summary>
    /// get device battery value
    /// </summary>
    public double GetDeviceBattery(string deviceName)
    {
        // Returns -1 for an unknown name or id. A known device that disconnected reads 0 instead
        // (see SetOnDisconnected).
        if (DeviceIdByName.ContainsKey(deviceName))
        {
            string id = DeviceIdByName[deviceName];
            if (DeviceInfoById.ContainsKey(id))
            {
                return DeviceInfoById[id].Power;
            }
        }
        return -1; ;
    }
    /// <summary>
    /// get device status
    /// </summary>
    public DeviceInfo.ConnectStatus GetDeviceStatus(string deviceName)
    {
        // An unknown device reports disconnect, the same as a known disconnected one.
        if (DeviceIdByName.ContainsKey(deviceName))
        {
            string id = DeviceIdByName[deviceName];
            if (DeviceInfoById.ContainsKey(id))
            {
                return DeviceInfoById[id].Status;
            }
        }
        return DeviceInfo.ConnectStatus.disconnect;
    }
    /// <summary>
    /// dispose
    /// </summary>
    public void Dispose()
    {
        bleAccesor.SelfFinalize();
        lock (locker_connected) { ConnectedList.Clear(); }
        devicesWaitingForConnect.Clear();
    }

    //
    // Event Spreader
    //
    private void ParseData(BLEPackage package)
    {
        // Every package goes to all parsers in list order: rotation, raw, battery.
        foreach (var p in parsers)
        {
            p.Parse(package);
        }
    }

    private void SetOnConnected(string deviceName)
    {
        UnityEngine.Debug.Log(LOG_TAG + deviceName + " Connected !");
        string Id = DeviceIdByName[deviceName];
        DeviceInfoById[Id].SetStatus(DeviceInfo.ConnectStatus.connected);
        // This guard keeps OnDeviceConnected to one call per name while it stays in the list.
        if (ConnectedList.Contains(deviceName) == false)
        {
            lock (locker_connected) { ConnectedList.Add(deviceName); }
            OnDeviceConnected?.Invoke(deviceName);
        }

        // The battery loop starts on the first connection. It ends once ConnectedList is empty and
        // restarts on the next connection; it ends under the same lock.
        lock (locker_connected)
        if (readingBatteryThread == null || !readingBatteryThread.IsAlive)
        {
            readingBatteryThread = new Thread(SentReadBatteryCommandLoop);
            readingBatteryThread.Start();
        }


    }
    private void SetOnDisconnected(string deviceName)
    {
        UnityEngine.Debug.Log(LOG_TAG + deviceName + " Disconnected !");
        string Id = DeviceIdByName[deviceName];
        DeviceInfoById[Id].SetStatus(DeviceInfo.ConnectStatus.disconnect);
        // Power is reset to 0, so a stale reading is not reported after disconnect.
        DeviceInfoById[Id].SetPower(0);
        lock (locker_connected) { ConnectedList.Remove(deviceName); }
        OnDeviceDisconnected?.Invoke(deviceName);

    }
    private void CheckSupportDevice(string deviceName)
    {
        // Contains matches anywhere in the name and is case-sensitive. "MyAngleasy01" passes;
        // "angleasy01" does not.
        if (deviceName.Contains(DEVICE_PREFIX_ANGLEEASY) || deviceName.Contains(DEVICE_PREFIX_KAPTURE))
        {
            // Names without an id in DeviceIdByName are dropped without an event. An info entry is
            // created once per id and kept afterwards.
            if (DeviceIdByName.ContainsKey(deviceName))
            {
                string Id = DeviceIdByName[deviceName];
                if (!DeviceInfoById.ContainsKey(Id))
                {
                    DeviceInfoById.Add(Id, new DeviceInfo.DeviceInfoData(deviceName, Id));
                }
                OnDeviceFounded?.Invoke(deviceName);
            }
        }
    }

    private void SentReadBatteryCommandLoop()
    {
        while (true)
        {
            // Iterates over a copy, since connect and disconnect events change the list from other
            // threads.
            List<string> deviceList;
            lock (locker_connected)
            {
                if (ConnectedList.Count == 0) { readingBatteryThread = null; break; }
                deviceList = new List<string>(ConnectedList);
            }
            foreach (var deviceName in deviceList)
            {
                SentReadBatteryCommand(deviceName);
            }
            // Each connected device gets one request per interval. With three devices that is
            // three writes, then a 1000 ms sleep.
            Thread.Sleep(BATTERY_REQUEST_INTERVAL);
        }
    }
    private void SentReadBatteryCommand(string deviceName)
    {

        string deviceId = DeviceIdByName[deviceName];
        // This two-byte request goes to the control point, the same characteristic the battery
        // parser was built with.
        byte[] buffer = new byte[2];
        buffer[0] = 0x0D;
        buffer[1] = 0x00;
        bleAccesor.WriteData(deviceId, SERVICE_ANGLEASY_MAIN, CHARACTER_CONTROL_POINT, buffer);

    }
}
