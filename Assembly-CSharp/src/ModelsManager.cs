/*
 * Front end over a sensor handler and a SegmentInfoUpdater, plus body-size presets and an optional
 * TCP IPC link. The constructor builds the sensor handler, hands its RotationQueue to the updater
 * so the updater drains what it produces, and subscribes to its device events. The three public
 * device events are passed through UnityThread.executeInUpdate rather than raised on the thread
 * that reported them. A connect also calls CheckPollingStatus, which starts the updater, so
 * SetBodyDeviceData should run before the first device connects. OpenIPCServer_TCP gives the
 * deploy handler the LocalRotationBySegment table, which starts with identity for eight segments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModelsManager : IDisposable {

    public bool IsBluetoothScanning { get { return sensorHandler.IsBluetoothScanning; } }
    public bool IsPollingSensorData { get { return sensorHandler.IsPollingSensorData; } }
    /// <summary>
    /// Reads false until OpenIPCServer_TCP has created the server.
    /// </summary>
    public bool IsDeployPortConnect { get { return ipcServer == null ? false : ipcServer.isConnect; } }

    public Dictionary<BodySegment, Quaternion> RotationBySegment { get { return segmentInfoUpdater.RotationBySegment; } }
    /// <summary>
    /// The lock covers only fetching or replacing the reference; the returned dictionary is shared
    /// and not itself locked. OpenIPCServer_TCP passes the object current at that moment, so
    /// assigning a new one afterwards does not change what the deploy handler already holds.
    /// </summary>
    public Dictionary<BodySegment, Quaternion> LocalRotationBySegment{
        get{lock(locker_LocalRotation){ return _LocalRotationBySegment;}}
        set{lock(locker_LocalRotation){ _LocalRotationBySegment = value; } }}
    public BodyDeviceData BodyDeviceData { get; private set; }
    public List<string> ConnectedList { get { return sensorHandler.ConnectedList; } }
    public List<BodySizeConfig> BodySizeConfigList { get; private set; }
    /// <summary>
    /// Not checked against BodySizeConfigList, and not shifted when an entry is removed.
    /// </summary>
    public int DefaultBodySizeIndex{get;set;}

    public delegate void OnDeviceEvent(string deviceName);
    public event OnDeviceEvent OnDeviceFounded;
    public event OnDeviceEvent OnDeviceConnected;
    public event OnDeviceEvent OnDeviceDisconnected;

    public event Action OnSegmentBindingChanged;
    public event Action OnBodySizeConfigChanged;
    public event Action OnBodySizeConfigInit;

    object locker_LocalRotation = new object();
    Dictionary<BodySegment, Quaternion> _LocalRotationBySegment = new Dictionary<BodySegment, Quaternion>();

    SensorHandler_new sensorHandler;
    SegmentInfoUpdater segmentInfoUpdater;

    IPCServer ipcServer;
    IPCDeployHandler ipcDeployHandler;

    public ModelsManager()
    {
        sensorHandler = new SensorHandler_new();
        segmentInfoUpdater = new SegmentInfoUpdater(sensorHandler.RotationQueue);
        sensorHandler.OnDeviceFounded += EventAdapter_OnDeviceFounded;
        sensorHandler.OnDeviceConnected += EventAdapter_OnDeviceConnected;
        // Subscribed directly, not through an adapter, so it runs on the thread that raises the
        // connect, right after the adapter has queued the public event.
        sensorHandler.OnDeviceConnected += CheckPollingStatus;
        sensorHandler.OnDeviceDisconnected += EventAdapter_OnDeviceDisconnected;

        //由於contoller devices會從gizmos取localrotation,所以由modelsmanager先init
        InitLocalRotation();
    }

    /// <summary>
    /// 設定Avatar用的BodyDeviceData
    /// </summary>
    public void SetBodyDeviceData(BodyDeviceData bodyDeviceData)
    {
        this.BodyDeviceData = bodyDeviceData;
        // The updater keeps this object and looks up segment bindings in it on every tick.
        segmentInfoUpdater.SetDeviceSegmentBindingInfo(this.BodyDeviceData);
    }

    public void StartScanningDevice() { sensorHandler.StartScanningDevice(); }
    public void StopScanningDevice() { sensorHandler.StopScanningDevice(); }
    public void StartUpdateSensorAndSegment() { segmentInfoUpdater.StartUpdate(); }
    public void StopUpdateSensorAndSegment() { segmentInfoUpdater.StopUpdate(); }

    /// <summary>
    /// 設定正前方定義
    /// </summary>
    /// <param name="quaternion">設定目標quaternion</param>
    public void SetFront(Quaternion quaternion) { segmentInfoUpdater.SetFront(quaternion); }

    /// <summary>
    /// 校正身體段落的正前方
    /// </summary>
    public void Calibration_Front() { segmentInfoUpdater.Calibration_FrontDirection(); }

    /// <summary>
    /// 校正身體段落的area
    /// </summary>
    public void Calibration_Local(){ segmentInfoUpdater.Calibration_LocalSegment(); }

    public void ConnectDevice(string deviceName) { sensorHandler.ConnectDevice(deviceName); }
    public void EnableAutoConnectDevice() { sensorHandler.EnableAutoConnect(); }
    public void DisableAutoConnectDevice() { sensorHandler.DisableAutoConnect(); }
    public void PowerOff() { sensorHandler.PowerOff_All(); }
    public double GetDeviceBattery(string deviceName) { return sensorHandler.GetDeviceBattery(deviceName); }
    public DeviceInfo.ConnectStatus GetDeviceStatus(string deviceName) { return sensorHandler.GetDeviceStatus(deviceName); }

    /// <summary>
    /// segmentInfoUpdater is always set by the constructor; the IPC objects exist only after
    /// OpenIPCServer_TCP, hence the null checks.
    /// </summary>
    public void Dispose()
    {
        if(sensorHandler != null) { sensorHandler.Dispose(); }
        segmentInfoUpdater.StopUpdate();
        if(ipcServer != null) { ipcServer.Dispose(); }
        if(ipcDeployHandler != null) { ipcDeployHandler.Dispose(); }
    }

    void InitLocalRotation()
    {
        // Add throws on a repeated key, so this runs only once, from the constructor.
        _LocalRotationBySegment.Add(BodySegment.head, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.body, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.leftUpperArm, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.leftLowerArm, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.leftHand, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.rightUpperArm, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.rightLowerArm, Quaternion.identity);
        _LocalRotationBySegment.Add(BodySegment.rightHand, Quaternion.identity);
    }

    public void InitBodySizeConfigList()
    {
        // Must run before the rename, remove and add methods, which use the list without a null
        // check. Changed fires before Init.
        this.BodySizeConfigList = BodySizeConfigPresets.Get();
        OnBodySizeConfigChanged?.Invoke();
        OnBodySizeConfigInit?.Invoke();
    }
    public void RenameBodySizeConfig(int index , string name)
    {
        // Indexes at or past Count are ignored; a negative index reaches the List indexer, which
        // throws ArgumentOutOfRangeException.
        if( index < BodySizeConfigList.Count)
        {
            BodySizeConfig config = BodySizeConfigList[index];
            config.name = name;
            // Reading, changing and writing back keeps the new name in the list whether
            // BodySizeConfig is a struct or a class.
            BodySizeConfigList[index] = config;
            OnBodySizeConfigChanged?.Invoke();
        }
    }
    public void RemoveBodySizeConfig(int index)
    {
        if( index < BodySizeConfigList.Count)
        {
            // Later entries move down one place, e.g. removing index 1 of [A, B, C] leaves C at
            // index 1.
            BodySizeConfigList.RemoveAt(index);
            OnBodySizeConfigChanged?.Invoke();
        }
    }

    public void CheckPollingStatus(string deviceName)
    {
        // Starts the updater if the sensor is not polling or the updater is stopped; on an updater
        // already running this only sets the timer's Enabled to true again.
        if(!sensorHandler.IsPollingSensorData || !segmentInfoUpdater.IsUpdating)
        {
            segmentInfoUpdater.StartUpdate();
        }
    }

    public void AddBodySizeConfig(BodySizeConfig config)
    {
        BodySizeConfigList.Add(config);
        OnBodySizeConfigChanged?.Invoke();
    }

    public void OpenIPCServer_TCP(int port)
    {
        // The deploy handler is built on the new server before the connection is created and
        // deployment starts.
        ipcServer = new TCPServer(port);
        ipcDeployHandler = new IPCDeployHandler(ipcServer, LocalRotationBySegment);
        ipcServer.CreateConnection();
        ipcDeployHandler.StartDeploy();
    }

    public void CloseIPCServer()
    {
        // Needs OpenIPCServer_TCP first, as both fields are null until then; the objects are kept
        // here and only released in Dispose.
        ipcDeployHandler.StopDeploy();
        ipcServer.AbortConnection();
    }

    public void SendIPCMessage(byte[] data)
    {
        // Like CloseIPCServer, valid only after OpenIPCServer_TCP.
        ipcServer.SendMessage(data);
    }

    public void SendIPCMessage(string message)
    {
        ipcServer.SendMessage(message);   
    }
    
    /// <summary>
    /// Each lambda captures deviceName, so the deferred call keeps the name it was raised with.
    /// </summary>
    void EventAdapter_OnDeviceFounded(string deviceName)
    { UnityThread.executeInUpdate(()=>{ OnDeviceFounded?.Invoke(deviceName); }); }
    void EventAdapter_OnDeviceConnected(string deviceName){ UnityThread.executeInUpdate(()=>{ OnDeviceConnected?.Invoke(deviceName); }); }
    void EventAdapter_OnDeviceDisconnected(string deviceName){ UnityThread.executeInUpdate(()=>{ OnDeviceDisconnected?.Invoke(deviceName); }); }
}
