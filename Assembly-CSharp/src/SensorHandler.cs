/*
 * Finds and connects Bluetooth LE motion sensors and tracks their status. The scanner reports each
 * device to CheckSupportDevice, which keeps names carrying one of two prefixes, records name to id
 * and a status entry per id, and raises OnDeviceFounded. ConnectDevice queues names for a single
 * worker thread that connects them one at a time. After a successful connect, a disconnect watcher
 * and a battery request loop run until ConnectedList is empty. Incoming data goes through the
 * reader's two parsers, one behind RotationQueue. Events are raised on whichever thread saw the
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CustomLog;
using Bluetooth;

public class SensorHandler : System.IDisposable
{
    public delegate void OnDeviceEvent(string deviceName);
    public event OnDeviceEvent OnDeviceFounded;
    public event OnDeviceEvent OnDeviceConnected;
    public event OnDeviceEvent OnDeviceDisconnected;

    /// <summary>
    /// GATT identifiers: one service and four characteristics; Connect subscribes to the control,
    /// raw 6DOF and rotation characteristics, and the testing characteristic only receives PowerOff
    /// writes.
    /// </summary>
    const string SERVICE_ANGLEASY_MAIN = "a55c1822-d988-4167-b1aa-967ba734ede6";
    const string CHARACTER_CONTROL_POINT = "a55c0001-d988-4167-b1aa-967ba734ede6";
    const string CHARACTER_TESTING_POINT = "a55c0002-d988-4167-b1aa-967ba734ede6";
    const string CHARACTER_RAW_6DOF_DATA = "a55c0003-d988-4167-b1aa-967ba734ede6";
    const string CHARACTER_ROTATION_VECTOR = "a55c0004-d988-4167-b1aa-967ba734ede6";
    const string DEVICE_PREFIX_ANGLEEASY = "Angleasy";
    const string DEVICE_PREFIX_KAPTURE = "Kapture";
    const string LOG_TAG = "[SensorHandler] ";
    /// <summary>
    /// Milliseconds slept between rounds of battery requests.
    /// </summary>
    const int BATTERY_REQUEST_INTERVAL = 1000;

    BleScanner scanner = null;
    BleReader reader = null;
    RotationDataParser rotationParser = null;
    BatteryParser batteryParser = null;

    Thread connectThread = null;
    Thread disconnectThread = null;
    Thread readingBatteryThread = null;

    /// <summary>
    /// locker_connected guards ConnectedList's contents, locker_connectdevice the wait queue and
    /// connectThread, and the other two the id and status tables.
    /// </summary>
    object locker_connected = new object();
    object locker_deviceId = new object();
    object locker_connectdevice = new object();
    object locker_deviceInfo = new object();

    /// <summary>
    /// The getter's lock guards only the reference; the list is changed and iterated under
    /// locker_connected.
    /// </summary>
    public List<string> ConnectedList {
        get{ lock(locker_connected){return _connectedlist;}}
        private set{lock(locker_connected){_connectedlist = value;}}
    }
    List<string> _connectedlist = new List<string>();
    /// <summary>
    /// Device name to BLE id; a repeated scan of the same name replaces its id.
    /// </summary>
    public Dictionary<string, string>  DeviceIdByName {
        get { lock (locker_deviceId) { return _deviceIdByName; } }
        private set { lock (locker_deviceId) { _deviceIdByName = value; } }
    }
    Dictionary<string, string> _deviceIdByName = new Dictionary<string, string>();

    Dictionary<string, Rotation> rotationById = new Dictionary<string, Rotation>();
    /// <summary>
    /// Status and power per BLE id, filled by CheckSupportDevice.
    /// </summary>
    Dictionary<string, DeviceInfo.DeviceInfoData> DeviceInfoById {
        get { lock (locker_deviceInfo) { return _deviceInfoById; } }
        set { lock (locker_deviceInfo) { _deviceInfoById = value; } }
    }
    Dictionary<string, DeviceInfo.DeviceInfoData> _deviceInfoById = new Dictionary<string, DeviceInfo.DeviceInfoData>();

    /// <summary>
    /// May hold the same name twice; ConnectQueuedDevices skips names already connected.
    /// </summary>
    Queue<string> devicesWaitingForConnect = new Queue<string>();

    public bool IsBluetoothScanning { get { return scanner.IsScanning; } }
    public bool IsPollingSensorData { get { return reader.IsPolling; } }
    public DataQueueByDevice<Rotation> RotationQueue { get { return this.rotationParser.dataQueue; } }

    public SensorHandler()
    {
        scanner = new BleScanner();
        reader = new BleReader();
        scanner.OnDeviceFounded += CheckSupportDevice;
        rotationParser = new RotationDataParser(CHARACTER_ROTATION_VECTOR, DeviceIdByName);
        batteryParser = new BatteryParser(CHARACTER_CONTROL_POINT, DeviceInfoById);
        reader.AddParser(rotationParser);
        reader.AddParser(batteryParser);
    }

    public void StartScanningDevice()
    {
        LoggerEx.LogInfo(LOG_TAG+"Start scanning...");
        scanner.StartScanning();
    }

    public void StopScanningDevice()
    {
        LoggerEx.LogInfo(LOG_TAG + "Stop scanning...");
        scanner.StopScanning();
    }

    /// <summary>
    /// The guards keep a second start or stop from reaching the reader.
    /// </summary>
    public void StartPollingData()
    {
        if(!reader.IsPolling){reader.StartPollingData();}
    }

    public void StopPollingData()
    {
        if(reader.IsPolling) { reader.StopPollingData(); }
    }

    /// <summary>
    /// Each call adds another subscription, so two calls send every found device through
    /// ConnectDevice twice; DisableAutoConnect removes one.
    /// </summary>
    public void EnableAutoConnect()
    { OnDeviceFounded += ConnectSupportedDevice;}

    public void DisableAutoConnect()
    { OnDeviceFounded -= ConnectSupportedDevice;}

    public void ConnectDevice(string deviceName)
    {
        // A name already connected is not queued, though one still waiting can be queued again.
        if ( !ConnectedList.Contains(deviceName)  )
        {
            //多執行緒貌稱同時寫入queue時
            //原本因為ConnectedList is null會造成此函式直接return的
            //因此將dequeue發生在connect deivce之後，會造成未發現此狀況。
            //推測是connect函式太花時間 在connectDevice加入lock will fix it.
            lock(locker_connectdevice)
            {
                devicesWaitingForConnect.Enqueue(deviceName);
            }
        }

        // Only one connect thread runs at a time; a new one starts if the last has ended. It ends
        // under the queue's lock, so a name queued meanwhile is never left behind.
        lock(locker_connectdevice)
        if(connectThread == null || !connectThread.IsAlive)
        {
            connectThread = new Thread(ConnectQueuedDevices);
            connectThread.Start();
        }
    }

    public void PowerOff_All()
    {
        // Holding locker_connected stops the connect and disconnect threads from changing the list
        // while power-off commands are sent.
        lock(locker_connected)
        foreach(string name in ConnectedList)
        {
            // A name without a known id is skipped rather than throwing in PowerOff.
            if(DeviceIdByName.ContainsKey(name))
            {
                PowerOff(name);
            }
        }
        lock(locker_deviceInfo)
        foreach(KeyValuePair<string, DeviceInfo.DeviceInfoData> item in DeviceInfoById)
        {
            item.Value.SetStatus(DeviceInfo.ConnectStatus.disconnect);
        }
        // An empty list also ends the disconnect watcher and the battery loop.
        lock(locker_connected) { ConnectedList.Clear(); }
    }

    public void PowerOff(string deviceName)
    {
        // The indexer throws KeyNotFoundException for a name the scanner never reported.
        string id = DeviceIdByName[deviceName];
        byte[] bytes = new byte[3]{0x0a, 0xf1, 0x00};
        BLE.WritePackage(id, SERVICE_ANGLEASY_MAIN, CHARACTER_TESTING_POINT, bytes);
    }

    public double GetDeviceBattery(string deviceName)
    {
        if(DeviceIdByName.ContainsKey(deviceName))
        {
            string id = DeviceIdByName[deviceName];
            if(DeviceInfoById.ContainsKey(id))
            {
                return DeviceInfoById[id].Power;
            }
        }
        // -1 marks a name or id with no status entry.
        return -1;
    }

    public DeviceInfo.ConnectStatus GetDeviceStatus(string deviceName)
    {
        DeviceInfo.ConnectStatus status = DeviceInfo.ConnectStatus.disconnect;
        if(DeviceIdByName.ContainsKey(deviceName))
        {
            string id = DeviceIdByName[deviceName];
            if(DeviceInfoById.ContainsKey(id))
            {
                status = DeviceInfoById[id].Status;
            }
        }
        return status;
    }

    /// <summary>
    /// Takes one name at a time until the queue is empty, with a 100 ms pause after every attempt,
    /// whatever its outcome.
    /// </summary>
    void ConnectQueuedDevices()
    {
        LoggerEx.LogInfo(LOG_TAG+"ConnectQueuedDevices Start");
        while (true) // has item waiting to connect
        {
            string name;
            lock(locker_connectdevice)
            {
                if (devicesWaitingForConnect.Count == 0) { connectThread = null; break; }
                name = devicesWaitingForConnect.Dequeue();
            }//some segament had been connectet.
            // Covers a duplicate queued while the first copy was connecting; it is logged as a
            // repeat.
            if(!ConnectedList.Contains(name))
            {
                try
                {
                    // Throws for a name the scanner has not reported; the catch logs it and the
                    // next name is taken.
                    string id = DeviceIdByName[name];
                    // Set before BLE.Connect so GetDeviceStatus can report connecting while it
                    // runs; the entry exists because CheckSupportDevice adds it together with the
                    // id.
                    DeviceInfoById[id].SetStatus(DeviceInfo.ConnectStatus.connecting);
                    if (BLE.Connect(id, SERVICE_ANGLEASY_MAIN, new string[]{CHARACTER_CONTROL_POINT, CHARACTER_RAW_6DOF_DATA, CHARACTER_ROTATION_VECTOR}))
                    {
                        DeviceInfoById[id].SetStatus(DeviceInfo.ConnectStatus.connected);
                        lock(locker_connected) { ConnectedList.Add(name); }
                        // Raised on this worker thread, before the other two threads are checked.
                        OnDeviceConnected?.Invoke(name);
                        // Both loops stop once ConnectedList empties, so each successful connect
                        // restarts whichever has ended.
                        if(disconnectThread == null || !disconnectThread.IsAlive)
                        {
                            disconnectThread = new Thread(ScanDisconnectedDevices);
                            disconnectThread.Start();
                        }
                        if(readingBatteryThread == null || !readingBatteryThread.IsAlive)
                        {
                            readingBatteryThread = new Thread(SentReadBatteryCommandLoop);
                            readingBatteryThread.Start();
                        }
                        LoggerEx.LogInfo(LOG_TAG + name + " Connected !");
                    }
				    else{ LoggerEx.LogInfo(LOG_TAG + name + " Subscribe Failed"); }
                }
                catch(System.Exception ex)
                {
                    LoggerEx.LogException(ex);
                }
            }
            else
            {
                LoggerEx.LogInfo(LOG_TAG + name + " Repeat");
            }
            Thread.Sleep(100); //please set break, interval 100ms
        }
        LoggerEx.LogInfo(LOG_TAG+"ConnectQueuedDevices End");
    }

    void ScanDisconnectedDevices()
    {
        LoggerEx.LogInfo(LOG_TAG+"ScanDisconnectedDevices Start");
        // Polls BLE for dropped devices until none remain connected; the next successful connect
        // starts it again.
        while (ConnectedList.Count > 0)
        {
            string deviceName;
            if (BLE.ScanDisconnectedDevices(out deviceName))
            {
                LoggerEx.LogInfo(LOG_TAG+ deviceName + " Disconnected !");
                string id = DeviceIdByName[deviceName];
                DeviceInfoById[id].SetStatus(DeviceInfo.ConnectStatus.disconnect);
                // Removing the last name ends this loop after this pass.
                lock(locker_connected) { ConnectedList.Remove(deviceName); }
                OnDeviceDisconnected?.Invoke(deviceName);
            }
        }
        disconnectThread = null;
        LoggerEx.LogInfo(LOG_TAG+"ScanDisconnectedDevices End");
    }

    public void Dispose()
    {
        BLE.Close();
        scanner.Dispose();
        reader.Dispose();
        // Clearing the list lets the watcher and battery threads leave their loops.
        lock(locker_connected) { ConnectedList.Clear(); }
        devicesWaitingForConnect.Clear();
    }

    void ConnectSupportedDevice(string deviceName)
    { ConnectDevice(deviceName); }

    void CheckSupportDevice(string deviceName, string deviceId)
    {
        if (deviceName.Contains(DEVICE_PREFIX_ANGLEEASY) || deviceName.Contains(DEVICE_PREFIX_KAPTURE))
        {
            // Both tables are changed under their locks, as other threads read them.
            lock(locker_deviceInfo)
            if(DeviceInfoById.ContainsKey(deviceId))
            {
                // A known id, such as a device seen again after dropping, is reset to disconnect
                // rather than added again.
                DeviceInfoById[deviceId].SetStatus(DeviceInfo.ConnectStatus.disconnect);
            }
            else
            {
                DeviceInfoById.Add(deviceId, new DeviceInfo.DeviceInfoData(deviceName, deviceId));
            }

            lock(locker_deviceId)
            if(DeviceIdByName.ContainsKey(deviceName))
            {
                // The latest id wins for a name.
                DeviceIdByName[deviceName] = deviceId;
            }
            else
            {
                this.DeviceIdByName.Add(deviceName, deviceId);
            }

            // With auto-connect enabled, this leads straight to ConnectDevice.
            OnDeviceFounded?.Invoke(deviceName);
        }
    }

    void SentReadBatteryCommandLoop()
    {
        while (ConnectedList.Count>0)
        {
            List<string> deviceList;
            // Works on a copy taken under the lock, so the other threads can change ConnectedList
            // while the requests are written.
            lock(locker_connected) { deviceList = new List<string>(ConnectedList); }
            foreach(string deviceName in deviceList)
            {
                SentReadBatteryCommand(deviceName);
            }
            // One round takes the writes plus one second, so each connected device gets a request
            // about every second plus write time.
            Thread.Sleep(BATTERY_REQUEST_INTERVAL); 
        }
    }

    void SentReadBatteryCommand(string deviceName)
    {
        // Writes a fixed two-byte request and returns nothing; GetDeviceBattery reads Power from
        // DeviceInfoById rather than from this call.
        string id = DeviceIdByName[deviceName];
        byte[] bytes = new byte[2];
        bytes[0] = 0x0d;
        bytes[1] = 0x00;
        BLE.WritePackage_Block(id, SERVICE_ANGLEASY_MAIN, CHARACTER_CONTROL_POINT, bytes);
    }
}
