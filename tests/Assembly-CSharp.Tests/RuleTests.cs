/*
 * Checks single rules in process, each test standing alone. Hand-built packages go to the parsers,
 * a split event goes through the pipe that ZBleAccesor reads from, BodyDeviceData is paired
 * directly, and the bulb rule is called by reflection. No helper process or scene is started.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bluetooth;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules that can break without the helper: the parsers, the pipe's framing, pairing and the
/// status bulb.
/// </summary>
public class RuleTests
{
    [Fact]
    public void ParsersTakeOnlyWholePackagesOfTheirOwnCharacteristic()
    {
        var ids = new Dictionary<string, string> { ["Angleasy01"] = "id1" };
        var info = new DeviceInfo.DeviceInfoData("Angleasy01", "id1");
        var rotation = new RotationDataParser("rot", ids);
        var raw = new Raw6DOFDataParser("raw", ids);
        var parsers = new IBLEParser[] { rotation, raw, new BatteryParser("ctl", new Dictionary<string, DeviceInfo.DeviceInfoData> { ["id1"] = info }) };
        // The payload holds timestamp 1234 as a uint in bytes 0 to 3 and 0.5 at byte 16, which the
        // rotation parser reads as w and the raw parser reads as gyroX.
        var bytes = new byte[28];
        BitConverter.GetBytes(1234u).CopyTo(bytes, 0);
        BitConverter.GetBytes(0.5f).CopyTo(bytes, 16);
        // Only the three packages on the last line count. The rest have another characteristic or
        // device id, are a byte short (19 and 27), or are battery replies that are too short or
        // start with 0x0A.
        var packages = new[]
        {
            new BLEPackage("id1", "other", bytes), new BLEPackage("id2", "rot", bytes),
            new BLEPackage("id1", "rot", bytes.Take(19).ToArray()), new BLEPackage("id1", "raw", bytes.Take(27).ToArray()),
            new BLEPackage("id1", "ctl", new byte[] { 0x0D }), new BLEPackage("id1", "ctl", new byte[] { 0x0A, 10 }),
            new BLEPackage("id1", "rot", bytes.Take(20).ToArray()), new BLEPackage("id1", "raw", bytes), new BLEPackage("id1", "ctl", new byte[] { 0x0D, 42 }),
        };
        foreach (var package in packages)
        {
            // Every parser sees every package, so each one must skip whatever is not its own
            // characteristic.
            Array.ForEach(parsers, p => p.Parse(package));
        }

        Assert.True(rotation.dataQueue.TryDequeue("Angleasy01", out var r) && r.w == 0.5f && r.timestamp == 1234);
        Assert.True(raw.dataQueue.TryDequeue("Angleasy01", out var g) && g.gyroX == 0.5f && g.timestamp == 1234);
        Assert.False(rotation.dataQueue.TryDequeue("Angleasy01", out _) || raw.dataQueue.TryDequeue("Angleasy01", out _));
        Assert.Equal(42, info.Power);
    }

    [Fact]
    public void AnEventSplitAcrossReadsArrivesWhole()
    {
        var ids = new Dictionary<string, string>();
        var accesor = new ZBleAccesor(ids);
        var found = new TaskCompletionSource<string>();
        accesor.OnDeviceFound += name => found.TrySetResult(name);
        try
        {
            using var events = new NamedPipeClientStream(".", "zble_serverin", PipeDirection.Out);
            events.Connect(5000);
            byte[] body = Encoding.Unicode.GetBytes(new Zukunft.CommandBuilder().AddActionType("founded").AddDeviceId("id1").AddArgs(new[] { "Angleasy01" }).Get());
            // The length goes first as two big-endian bytes, so a body of 300 bytes would be sent
            // as 1 and 44.
            events.Write(new[] { (byte)(body.Length >> 8), (byte)body.Length }, 0, 2);
            events.Write(body, 0, 10);
            events.Flush();
            // The body arrives in two writes 200 ms apart, so the reader must wait for the rest
            // before parsing.
            Thread.Sleep(200);
            events.Write(body, 10, body.Length - 10);
            events.Flush();
            Assert.True(found.Task.Wait(5000));
            Assert.Equal("Angleasy01", found.Task.Result);
            // Finding the device also records its id under its name in the shared dictionary.
            Assert.Equal("id1", ids["Angleasy01"]);
        }
        finally
        {
            accesor.SelfFinalize();
        }
    }

    [Fact]
    public void ADeviceIsPairedToOneSegmentAtATime()
    {
        var data = ScriptableObject.CreateInstance<BodyDeviceData>();
        data.SetDeviceName(BodySegment.head, "A");
        // Pairing A to the left hand unpairs it from the head, and giving the left hand to B then
        // unpairs A.
        data.SetDeviceName(BodySegment.leftHand, "A");
        Assert.False(data.TryGetDeviceName(BodySegment.head, out _));
        Assert.True(data.TryGetBodySegment("A", out var segment));
        Assert.Equal(BodySegment.leftHand, segment);
        data.SetDeviceName(BodySegment.leftHand, "B");
        Assert.False(data.TryGetBodySegment("A", out _));
    }

    [Theory]
    [InlineData(21.0, DeviceInfo.ConnectStatus.connected, BulbState.Connected)]
    [InlineData(20.0, DeviceInfo.ConnectStatus.connected, BulbState.LowBattery)]
    [InlineData(80.0, DeviceInfo.ConnectStatus.connecting, BulbState.Connecting)]
    [InlineData(80.0, DeviceInfo.ConnectStatus.disconnect, BulbState.Disconnected)]
    public void TheBulbShowsTheLinkFirstThenTheBatteryBand(double battery, DeviceInfo.ConnectStatus status, BulbState bulb)
    {
        var convert = typeof(FetchDeviceInfoController).GetMethod("BulbStatusConvert", BindingFlags.NonPublic | BindingFlags.Instance);
        // The private method is called on an object made without running its constructor. The
        // cases show that the link is checked before the battery, and that 20 already counts as
        // low while 21 does not.
        var controller = FormatterServices.GetUninitializedObject(typeof(FetchDeviceInfoController));
        Assert.Equal(bulb, convert.Invoke(controller, new object[] { battery, status }));
    }
}
