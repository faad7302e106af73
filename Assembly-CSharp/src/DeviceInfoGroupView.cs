/*
 * Holds one device info view for each of eight body segments and keeps their device names in step
 * with BodyDeviceData. Awake gathers the eight views, forwards each one's battery request out
 * through this object's FetchBatteryRequest, shows the names already stored for each segment, and
 * then follows later changes through OnBodyDeviceDataChanged. The Show, Hide and Update methods
 * route a BodySegment to its view with a switch, and a segment that no case names is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeviceInfoGroupView : MonoBehaviour
{
    public event Action<DeviceInfoView, string> FetchBatteryRequest;

    [SerializeField] private BodyDeviceData BodyDeviceData;
    [SerializeField] private DeviceInfoView DeviceInfo_Head;
    [SerializeField] private DeviceInfoView DeviceInfo_Chest;
    [SerializeField] private DeviceInfoView DeviceInfo_UpperArm_L;
    [SerializeField] private DeviceInfoView DeviceInfo_Forearm_L;
    [SerializeField] private DeviceInfoView DeviceInfo_Hand_L;
    [SerializeField] private DeviceInfoView DeviceInfo_UpperArm_R;
    [SerializeField] private DeviceInfoView DeviceInfo_Forearm_R;
    [SerializeField] private DeviceInfoView DeviceInfo_Hand_R;
    /// <summary>
    /// Used only in Awake to subscribe to every view's battery request; the segment methods use the
    /// individual fields, so the list order has no effect.
    /// </summary>
    private List<DeviceInfoView> deviceInfoViews;

    private void Awake()
    {
        deviceInfoViews = new List<DeviceInfoView>();
        deviceInfoViews.Add(DeviceInfo_Head);
        deviceInfoViews.Add(DeviceInfo_Chest);
        deviceInfoViews.Add(DeviceInfo_UpperArm_L);
        deviceInfoViews.Add(DeviceInfo_UpperArm_R);
        deviceInfoViews.Add(DeviceInfo_Forearm_L);
        deviceInfoViews.Add(DeviceInfo_Forearm_R);
        deviceInfoViews.Add(DeviceInfo_Hand_L);
        deviceInfoViews.Add(DeviceInfo_Hand_R);

        foreach (var deviceInfoView in deviceInfoViews) deviceInfoView.FetchBatteryRequest += OnFetchPowerAdapter;

        // Seeding walks every BodySegment value; segments without a stored device name are
        // skipped, so their views keep whatever name they already hold.
        foreach (BodySegment segment in Enum.GetValues(typeof(BodySegment)))
        {
            string deviceName;
            if (BodyDeviceData.TryGetDeviceName(segment, out deviceName))
            {
                UpdateDeviceName(segment, deviceName);
            }
        }

        // Subscribed after seeding, so stored names are applied once by the loop and later changes
        // arrive through this handler.
        BodyDeviceData.OnBodyDeviceDataChanged += (segment, deviceName) =>
        {
            UpdateDeviceName(segment, deviceName);
        };
    }

    /// <summary>
    /// Head maps to the Head view, body to the Chest view, and each side's upper arm, lower arm and
    /// hand to that side's UpperArm, Forearm and Hand views; for example leftLowerArm shows
    /// DeviceInfo_Forearm_L.
    /// </summary>
    public void ShowDeviceUI(BodySegment segment)
    {
        switch (segment)
        {
            case BodySegment.head:
                DeviceInfo_Head.ShowDeviceUI();
                break;
            case BodySegment.body:
                DeviceInfo_Chest.ShowDeviceUI();
                break;
            case BodySegment.leftUpperArm:
                DeviceInfo_UpperArm_L.ShowDeviceUI();
                break;
            case BodySegment.leftLowerArm:
                DeviceInfo_Forearm_L.ShowDeviceUI();
                break;
            case BodySegment.leftHand:
                DeviceInfo_Hand_L.ShowDeviceUI();
                break;
            case BodySegment.rightUpperArm:
                DeviceInfo_UpperArm_R.ShowDeviceUI();
                break;
            case BodySegment.rightLowerArm:
                DeviceInfo_Forearm_R.ShowDeviceUI();
                break;
            case BodySegment.rightHand:
                DeviceInfo_Hand_R.ShowDeviceUI();
                break;
        }
    }

    /// <summary>
    /// Same mapping as ShowDeviceUI; the view's own Update shows its name object every frame while
    /// it has a device name, so a hide here lasts only while the name is empty.
    /// </summary>
    public void HideDeviceUI(BodySegment segment)
    {
        switch (segment)
        {
            case BodySegment.head:
                DeviceInfo_Head.HideDeviceUI();
                break;
            case BodySegment.body:
                DeviceInfo_Chest.HideDeviceUI();
                break;
            case BodySegment.leftUpperArm:
                DeviceInfo_UpperArm_L.HideDeviceUI();
                break;
            case BodySegment.leftLowerArm:
                DeviceInfo_Forearm_L.HideDeviceUI();
                break;
            case BodySegment.leftHand:
                DeviceInfo_Hand_L.HideDeviceUI();
                break;
            case BodySegment.rightUpperArm:
                DeviceInfo_UpperArm_R.HideDeviceUI();
                break;
            case BodySegment.rightLowerArm:
                DeviceInfo_Forearm_R.HideDeviceUI();
                break;
            case BodySegment.rightHand:
                DeviceInfo_Hand_R.HideDeviceUI();
                break;
        }
    }

    /// <summary>
    /// Same mapping again; the view stores and displays the name, and its Update then starts or
    /// stops battery polling depending on whether the name is empty.
    /// </summary>
    public void UpdateDeviceName(BodySegment segment, string deviceName)
    {
        switch (segment)
        {
            case BodySegment.head:
                DeviceInfo_Head.UpdateDeviceName(deviceName);

                break;
            case BodySegment.body:
                DeviceInfo_Chest.UpdateDeviceName(deviceName);
                break;
            case BodySegment.leftUpperArm:
                DeviceInfo_UpperArm_L.UpdateDeviceName(deviceName);
                break;
            case BodySegment.leftLowerArm:
                DeviceInfo_Forearm_L.UpdateDeviceName(deviceName);
                break;
            case BodySegment.leftHand:
                DeviceInfo_Hand_L.UpdateDeviceName(deviceName);
                break;
            case BodySegment.rightUpperArm:
                DeviceInfo_UpperArm_R.UpdateDeviceName(deviceName);
                break;
            case BodySegment.rightLowerArm:
                DeviceInfo_Forearm_R.UpdateDeviceName(deviceName);
                break;
            case BodySegment.rightHand:
                DeviceInfo_Hand_R.UpdateDeviceName(deviceName);
                break;
        }
    }

    /// <summary>
    /// Relays the requesting view and its device name unchanged to this group's listeners.
    /// </summary>
    private void OnFetchPowerAdapter(DeviceInfoView view, string deviceName)
    {
        FetchBatteryRequest?.Invoke(view, deviceName);
    }
}
