/*
 * Connects the details panel's device list and scan controls to ModelsManager. Scanning starts
 * when the panel is enabled or the scan button is pressed, and stops when the panel is disabled.
 * Device found, connected and disconnected events add, mark or remove list items, and the scan
 * indicator changes only when polling sees the scanning flag change.
 */
using UnityEngine;

public class DetailsPanelController : IController
{

    DetailsView view;
    ModelsManager models;

    public DetailsPanelController(DetailsView view, ModelsManager models) 
    { 
        this.view = view;
        this.models = models;
    }

    /// <summary>
    /// The last scanning state shown. It starts false, so no status is set until a poll first finds
    /// scanning on.
    /// </summary>
    bool IsBleScanning;

    public override void Enable()
    {
        // Handlers run in the order they were added, so the list drops non-connected items before
        // the new scan starts.
        view.OnScanButtonClick += view.DevicesListView.ClearNonConnected;
        view.OnScanButtonClick += models.StartScanningDevice;

        view.OnEnabled += models.StartScanningDevice;
        view.OnDisabled += models.StopScanningDevice;

        view.PollingBleStatusRequest += UpdateBleScanStatus;

        models.OnDeviceConnected += UpdateConnected;
        models.OnDeviceDisconnected += UpdateDisconnected;
        models.OnDeviceFounded += UpdateFoundedList;
    }

    public override void Disable()
    {
        // Removing the same method groups detaches exactly what Enable attached. Two Enable calls
        // without a Disable between them would attach everything twice.
        view.OnScanButtonClick -= view.DevicesListView.ClearNonConnected;
        view.OnScanButtonClick -= models.StartScanningDevice;

        view.OnEnabled -= models.StartScanningDevice;
        view.OnDisabled -= models.StopScanningDevice;


        view.PollingBleStatusRequest -= UpdateBleScanStatus;

        models.OnDeviceConnected -= UpdateConnected;
        models.OnDeviceDisconnected -= UpdateDisconnected;
        models.OnDeviceFounded -= UpdateFoundedList;
    }

    void UpdateConnected(string deviceName)
    {
        view.DevicesListView.SetDeviceItemStatus(deviceName, DeviceItemView.Status.Connected);
    }

    void UpdateDisconnected(string deviceName)
    {
        view.DevicesListView.RemoveDeviceItem(deviceName);
    }

    void UpdateFoundedList(string deviceName)
    {
        view.DevicesListView.AddDeviceItem(deviceName);
    }

    void UpdateBleScanStatus()
    {
        if (IsBleScanning != models.IsBluetoothScanning)
        {
            IsBleScanning = models.IsBluetoothScanning;
            if (IsBleScanning)
            {
                view.ScanStatusView.SetScanningStatus();
            }
            else
            {
                view.ScanStatusView.SetNonScanningStatus();
            }
        }
    }
}
