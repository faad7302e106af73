/*
 * Checks BleService, BleDevice, CommandBuilder and NamedPipeClient directly, without the helper
 * process, reaching private watcher handlers and fields through reflection. Each test builds its
 * own service, and BLE_DEVICES is set just before the service is created.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Xunit;
using Zukunft;

/// <summary>
/// The rules the helper jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Property key put on fabricated device records to mark them connectable or not.
    /// </summary>
    const string CONNECTABLE = "System.Devices.Aep.Bluetooth.Le.IsConnectable";

    [Fact]
    public void MessageJsonLeavesOutUnsetFields()
    {
        string json = new CommandBuilder().AddActionType("registered").AddDeviceId("d").AddCharIds(new[] { "c" }).AddData(new byte[] { 1, 2, 3 }).Get();
        // Fields never set, such as the service id and args, are absent, and data is the base64 of
        // bytes 1, 2, 3.
        Assert.Equal("{\"actionType\":\"registered\",\"deviceId\":\"d\",\"characteristicIds\":[\"c\"],\"data\":\"AQID\"}", json);
    }

    [Fact]
    public void PipeFrameIsBigEndianLengthAndUtf16()
    {
        using var server = new NamedPipeServerStream("zukunft_framing", PipeDirection.InOut);
        var client = new NamedPipeClient("zukunft_framing", PipeDirection.InOut);
        Task accepted = server.WaitForConnectionAsync();
        client.Connect();
        Assert.True(accepted.Wait(5000));
        client.SendMessage(new string('A', 150));
        var frame = new byte[302];
        Assert.True(server.ReadExactlyAsync(frame).AsTask().Wait(5000));
        // 150 UTF-16 chars make 300 bytes, so the header is 300 = 1*256 + 44, followed by 'A' as
        // 0x41, 0.
        Assert.Equal(new byte[] { 1, 44, 0x41, 0 }, frame[..4]);
        server.Write(new byte[] { 0, 4, 0x43, 0, 0x44, 0 });
        Assert.Equal("CD", client.ReadMessage());
        // A frame that arrives in pieces is read whole.
        Task<string> read = Task.Run(client.ReadMessage);
        // Only the header and one byte go first; ReadMessage must wait for the last three bytes
        // sent 200 ms later.
        server.Write(new byte[] { 0, 4, 0x45 });
        Thread.Sleep(200);
        server.Write(new byte[] { 0, 0x46, 0 });
        Assert.Equal("EF", read.Result);
        client.Disconnect();
    }

    [Fact]
    public void WatcherAnnouncesNamedConnectableDevicesOfTheCurrentWatcherOnly()
    {
        Environment.SetEnvironmentVariable("BLE_DEVICES", "");
        var ble = new BleService();
        var said = new List<string>();
        ble.Event_DeviceFounded += (id, name) => said.Add("founded " + id);
        ble.Event_DeviceRemoved += id => said.Add("removed " + id);
        ble.StartBleDeviceWatcher();
        // The private watcher is the sender the service should accept; a second watcher stands in
        // for a stale one.
        object current = typeof(BleService).GetField("deviceWatcher", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ble);
        object other = DeviceInformation.CreateWatcher("", new string[0], DeviceInformationKind.AssociationEndpoint);
        void Raise(string handler, object sender, string id, string name, bool connectable)
        {
            var properties = new Dictionary<string, object> { [CONNECTABLE] = connectable };
            Type type = name == null ? typeof(DeviceInformationUpdate) : typeof(DeviceInformation);
            // Names of null build an update record, otherwise a full record, through non-public
            // constructors, then call the private DeviceWatcher_ handler directly.
            object info = Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, name == null ? new object[] { id, properties } : new object[] { id, name, properties }, null);
            typeof(BleService).GetMethod("DeviceWatcher_" + handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ble, new[] { sender, info });
        }
        Raise("Added", other, "o", "Other", true);
        Raise("Added", current, "n", "", true);
        Raise("Added", current, "a", "A", false);
        Raise("Updated", current, "a", null, true);
        Raise("Updated", current, "a", null, true);
        Raise("Removed", other, "a", null, false);
        Raise("Removed", current, "n", null, false);
        Raise("Removed", current, "a", null, false);
        // Traced: o comes from the other watcher, n has an empty name, a is added unconnectable,
        // so nothing is said until a's first update; the second update is silent, removals of n
        // and from the other watcher are dropped, and a's removal is reported.
        Assert.Equal(new[] { "founded a", "removed a" }, said);
    }

    [Fact]
    public async Task OnlyRegisteredCharacteristicsAreWritten()
    {
        Environment.SetEnvironmentVariable("BLE_DEVICES", "Solo01:70");
        var found = new TaskCompletionSource<string>();
        var ble = new BleService();
        ble.Event_DeviceFounded += (id, name) => found.TrySetResult(id);
        ble.StartBleDeviceWatcher();
        Assert.True(found.Task.Wait(5000));
        var device = new BleDevice(found.Task.Result, HelperRun.Service, new[] { HelperRun.Char(1) });
        Assert.True(await device.Connect());
        // A repeated connect starts afresh.
        Assert.True(await device.Connect());
        // Only characteristic 1 was given to the device, so writing characteristic 2 fails while
        // the connection stays up.
        Assert.False(await device.WriteValue(HelperRun.Char(2), new byte[] { 0x0A, 0xF1, 0x00 }, true));
        Assert.True(await device.WriteValue(HelperRun.Char(1), new byte[] { 0x0D, 0x00 }, true));
        Assert.Equal(BluetoothConnectionStatus.Connected, device.bluetoothLeDevice.ConnectionStatus);
    }
}
