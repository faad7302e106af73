/*
 * Keeps a pairing between body segments and device names in a Unity asset, and raises
 * OnBodyDeviceDataChanged for each entry it changes. SetDeviceName changes names and keeps each
 * device name on at most one segment. TryGetDeviceName and TryGetBodySegment look the pairing up
 * in either direction, and both treat an empty name as no device.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public class BodyDeviceData : ScriptableObject
{

    [Serializable]
    public class BodyDeviceInfo
    {
        [SerializeField] private BodySegment m_BodySegment;
        [SerializeField] private string m_DeviceName;

        public BodySegment BodySegment { get { return m_BodySegment; } }
        public string DeviceName { get { return m_DeviceName; } }

        public BodyDeviceInfo(BodySegment bodySegment)
        {
            m_BodySegment = bodySegment;
        }

        public void SetDeviceName(string deviceName)
        {
            m_DeviceName = deviceName;
        }
    }

    /// <summary>
    /// One entry per BodySegment, stored at the index equal to the segment's value.
    /// TryGetDeviceName reads by that index, so the order OnEnable builds must be kept.
    /// </summary>
    [SerializeField] BodyDeviceInfo[] infos;

    public event Action<BodySegment, string> OnBodyDeviceDataChanged;

    void OnEnable()
    {
        // Initialize infos.
        int length = Enum.GetNames(typeof(BodySegment)).Length;
        // Replaces any array already there with fresh entries that hold no device name, so every
        // name starts empty each time the asset is enabled. The cast assumes BodySegment values
        // run 0, 1, 2 and so on without gaps.
        infos = new BodyDeviceInfo[length];
        for (int i = 0; i < infos.Length; i++)
        {
            BodyDeviceInfo info = new BodyDeviceInfo((BodySegment)i);
            infos[i] = info;
        }
    }

    /// <summary>
    /// Moving a device clears it from its old segment first. If head holds "A" and this is called
    /// with (body, "A"), head is emptied and fires (head, ""), then body gets "A" and fires (body,
    /// "A"). An empty deviceName never matches a device, so it simply clears the given segment.
    /// </summary>
    public void SetDeviceName(BodySegment bodySegment, string deviceName)
    {
        for (int i = 0; i < infos.Length; i++)
        {
            BodyDeviceInfo info = infos[i];

            bool matchSegment = info.BodySegment.Equals(bodySegment);
            bool matchDevice = !string.IsNullOrEmpty(info.DeviceName) && info.DeviceName.Equals(deviceName);

            if (matchSegment && matchDevice)
            {
                // Matching completely, skip further action......
                break;
            }

            if (matchDevice)
            {
                info.SetDeviceName(string.Empty);
                if (OnBodyDeviceDataChanged != null)
                    OnBodyDeviceDataChanged(info.BodySegment, string.Empty);
            }
            else
            {
                if (matchSegment)
                {
                    info.SetDeviceName(deviceName);
                    if (OnBodyDeviceDataChanged != null)
                        OnBodyDeviceDataChanged(bodySegment, deviceName);
                }
            }
        }
    }

    public bool TryGetDeviceName(BodySegment bodySegment, out string deviceName)
    {
        BodyDeviceInfo info = infos[(int)bodySegment];
        deviceName = info.DeviceName;

        if (string.IsNullOrEmpty(deviceName))
        {
            return false;
        }

        return true;
    }

    public bool TryGetBodySegment(string deviceName, out BodySegment bodySegment)
    {
        // Head is only the out value's placeholder, and it is also what a false return leaves, so
        // callers must check the result.
        bodySegment = BodySegment.head;

        for (int i = 0; i < infos.Length; i++)
        {
            BodyDeviceInfo info = infos[i];

            if (!string.IsNullOrEmpty(info.DeviceName) && info.DeviceName.Equals(deviceName))
            {
                bodySegment = info.BodySegment;
                return true;
            }
        }

        return false;
    }

}
