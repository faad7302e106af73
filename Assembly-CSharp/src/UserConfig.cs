/*
 * Serializable settings: a tips flag and pairs that link a device name to a body index.
 */
using UnityEngine;

[System.Serializable]
public class UserConfig
{
    public bool showTips;
    public DeviceSegmentPair[] deviceSegmentPair;
}

[System.Serializable]
public class DeviceSegmentPair
{
    public string deviceName;
    public int bodyIndex;
}
