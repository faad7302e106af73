/*
 * Keeps one DeviceItemView per device name, built from a template as a child of this object and
 * grouped in a shared ToggleGroup. AddDeviceItem replaces any existing row for the name, and every
 * new row starts as NonConnected until SetDeviceItemStatus changes it. ClearNonConnected removes
 * only unconnected rows, while ClearAll destroys every child and forgets all names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevicesListView : MonoBehaviour
{
    public delegate void _OnPairClick(string deviceName, BodySegment segment);

    [SerializeField] ModelsManager m_ModelsManager;

    [SerializeField] private GameObject deviceItemTemplate;

    [SerializeField] private ToggleGroup toggleGroup;

    private Dictionary<string, DeviceItemView> deviceItemViewByName = new Dictionary<string, DeviceItemView>();

    public _OnPairClick OnPairClick;

    public void ClearAll()
    {
        deviceItemViewByName.Clear();
        foreach (var child in transform)
            Destroy(((Transform)child).gameObject);
    }

    public void ClearNonConnected()
    {
        // The keys are copied first because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        foreach (var deviceName in new List<string>(deviceItemViewByName.Keys))
        {
            if (deviceItemViewByName.ContainsKey(deviceName))
            {
                DeviceItemView view = deviceItemViewByName[deviceName];
                if (view.DeviceStatus == DeviceItemView.Status.NonConnected)
                {
                    Destroy(view.gameObject);
                    deviceItemViewByName.Remove(deviceName);
                }
            }
        }
    }

    public void AddDeviceItem(string deviceName)
    {
        if (deviceItemViewByName.ContainsKey(deviceName))
        {
            Destroy(deviceItemViewByName[deviceName].gameObject);
            deviceItemViewByName.Remove(deviceName);
        }

        var deviceListGO = Instantiate(deviceItemTemplate, gameObject.transform);
        deviceListGO.SetActive(true);
        DeviceItemView deviceItemView = deviceListGO.GetComponent<DeviceItemView>();
        deviceItemView.DeviceName = deviceName;
        deviceItemView.SetToggleGroup(toggleGroup);
        // Init reads DeviceName, so the name is set before it; the status setter after it dims the
        // row.
        deviceItemView.Init();
        deviceItemView.DeviceStatus = DeviceItemView.Status.NonConnected;
        deviceItemViewByName.Add(deviceName, deviceItemView);
    }

    public void RemoveDeviceItem(string deviceName)
    {
        if (deviceItemViewByName.ContainsKey(deviceName))
        {
            var deviceItemView = deviceItemViewByName[deviceName];
            deviceItemView.OnPairWithSegment -= OnPairEventAdapter;
            Destroy(deviceItemView.gameObject);
        }

        // Dictionary.Remove on an absent name just returns false, so unknown names change nothing.
        deviceItemViewByName.Remove(deviceName);
    }

    public void SetDeviceItemStatus(string deviceName, DeviceItemView.Status status)
    {
        // Status updates for names not in the list are ignored.
        if (deviceItemViewByName.ContainsKey(deviceName))
        {
            deviceItemViewByName[deviceName].DeviceStatus = status;
        }
    }

    private void OnPairEventAdapter(string deviceName, BodySegment segment)
    {
        OnPairClick?.Invoke(deviceName, segment);
    }
}
