/*
 * Answers status and battery requests from the side panel's bulb group, the details panel's bulb
 * group and the device info view. A bulb request maps a body segment to its paired device through
 * BodyDeviceData, then turns the device's connect status and battery reading into a bulb state. A
 * battery request shows the charge only while the device is connected.
 */
using System;
using Unity;
using UnityEngine;


public class FetchDeviceInfoController : IController
{
    UIView view;
    ModelsManager models;

    StatusBulbGroupView statusBulbGroup_sidePanel;
    StatusBulbGroupView statusBulbGroup_detailsPanel;
    DeviceInfoGroupView deviceInfoGroupView;

    public FetchDeviceInfoController(UIView view, DetailsView detailsView, ModelsManager models)
    {
        this.view = view;
        this.models = models;
        this.statusBulbGroup_sidePanel = view.SidePanelView.StatusBulbGroupView;
        this.statusBulbGroup_detailsPanel = detailsView.StatusBulbGroupView;
        this.deviceInfoGroupView = detailsView.DeviceInfoGroupView;
    }

    public override void Enable()
    {
        statusBulbGroup_sidePanel.GetDeviceRequest += GetDeviceStatus;
        statusBulbGroup_detailsPanel.GetDeviceRequest += GetDeviceStatus;
        deviceInfoGroupView.FetchBatteryRequest += GetDeviceBattery;
    }

    public override void Disable()
    {
        statusBulbGroup_sidePanel.GetDeviceRequest -= GetDeviceStatus;
        statusBulbGroup_detailsPanel.GetDeviceRequest -= GetDeviceStatus;
        deviceInfoGroupView.FetchBatteryRequest -= GetDeviceBattery;
    }

    /// <summary>
    /// The reply goes to whichever bulb group asked, through the view parameter. A segment with no
    /// paired device shows Disconnected without querying the models.
    /// </summary>
    void GetDeviceStatus(StatusBulbGroupView view, BodySegment segment)
    {
        string deviceName;
        if (models.BodyDeviceData.TryGetDeviceName(segment, out deviceName))
        {
            double battery = models.GetDeviceBattery(deviceName);
            var status = models.GetDeviceStatus(deviceName);
            var bulbstate = BulbStatusConvert(battery, status);

            view.SetBulbStatus(segment, bulbstate);
        }
        else
        {
            view.SetBulbStatus(segment, BulbState.Disconnected);
        }
    }

    void GetDeviceBattery(DeviceInfoView view, string deviceName)
    {
        // A null view or an empty name does nothing and leaves the power UI as it was.
        if (view!=null && !string.IsNullOrEmpty(deviceName))
        {
            if(models.GetDeviceStatus(deviceName) == DeviceInfo.ConnectStatus.connected)
            {
                var battery = models.GetDeviceBattery(deviceName);
                // The reading is divided by 100 for the view, so 75 becomes 0.75.
                view.UpdateDeviceBattery(Convert.ToSingle(battery/100));
                view.ShowPowerUI();
            }
            else
            {
                view.HidePowerUI();
            }
        }
        
    }

    /// <summary>
    /// Any status other than disconnect or connecting is judged by battery: 21 gives Connected, and
    /// 20 or less gives LowBattery.
    /// </summary>
    BulbState BulbStatusConvert(double battery, DeviceInfo.ConnectStatus status)
    {
        if (status == DeviceInfo.ConnectStatus.disconnect)
        {
            return BulbState.Disconnected;
        }
        else if (status == DeviceInfo.ConnectStatus.connecting)
        {
            return BulbState.Connecting;
        }
        else
        {
            if (battery > 20)
            {
                return BulbState.Connected;
            }
            else
            {
                return BulbState.LowBattery;
            }
        }
    }
}
