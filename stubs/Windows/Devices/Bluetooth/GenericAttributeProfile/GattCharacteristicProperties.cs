// Stand-in for WinRT's Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristicProperties.
using System;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    [Flags]
    public enum GattCharacteristicProperties
    {
        None = 0,
        /// <summary>
        /// WinRT also defines Broadcast = 1 and flags above 32.
        /// </summary>
        Read = 2,
        WriteWithoutResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32
    }
}
