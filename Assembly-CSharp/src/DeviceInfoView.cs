/*
 * Displays one segment's paired device name and battery level, and polls for the battery while a
 * name is set. Each frame Update checks the name: empty stops polling and hides the name and
 * battery objects, while non-empty starts polling once and shows the name object. Polling is a
 * coroutine that raises FetchBatteryRequest at every end of frame until isFetchingPower is
 * cleared.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class DeviceInfoView : MonoBehaviour
{
    public event Action<DeviceInfoView, string> FetchBatteryRequest;

    [SerializeField] private string DeviceName;

    [SerializeField] private TextMeshProUGUI Text_BodySegment;

    [SerializeField] private TextMeshProUGUI Text_DeviceName;

    [SerializeField] private BatteryIcon batteryIcon;
    [SerializeField] private GameObject batteryUI;
    [SerializeField] private GameObject deviceNameUI;

    /// <summary>
    /// Keeps Update from starting a second polling coroutine; a new one is started only while this
    /// is false.
    /// </summary>
    private bool isFetchingPower;

    private void Update()
    {
        if (string.IsNullOrEmpty(DeviceName))
        {
            if (isFetchingPower) StopFetchPower();

            HideDeviceUI();
            HidePowerUI();
        }
        else
        {
            if (!isFetchingPower) StartFetchPower();

            ShowDeviceUI();
        }
    }

    private void OnDisable()
    {
        // Clearing the flag lets Update start a fresh coroutine after the object is enabled again.
        StopFetchPower();
    }

    public void StartFetchPower()
    {
        isFetchingPower = true;
        StartCoroutine(FetchingPower());
    }

    public void StopFetchPower()
    {
        isFetchingPower = false;
    }

    public void ShowDeviceUI()
    {
        deviceNameUI.SetActive(true);
    }

    public void HideDeviceUI()
    {
        deviceNameUI.SetActive(false);
    }

    public void ShowPowerUI()
    {
        batteryUI.SetActive(true);
    }

    public void HidePowerUI()
    {
        batteryUI.SetActive(false);
    }

    public void UpdateDeviceName(string deviceName)
    {
        DeviceName = deviceName;
        UpdateInfo();
    }

    public void UpdateDeviceBattery(float deviceBattery)
    {
        batteryIcon.SetBattery(deviceBattery);
    }

    private void UpdateInfo()
    {
        Text_DeviceName.text = DeviceName;
    }

    private IEnumerator FetchingPower()
    {
        while (isFetchingPower)
        {
            FetchBatteryRequest?.Invoke(this, DeviceName);
            yield return new WaitForEndOfFrame();
        }
    }
}
