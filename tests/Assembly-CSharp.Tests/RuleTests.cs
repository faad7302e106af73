using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Bluetooth;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules that can break without the helper: the parsers, pairing and the status bulb.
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
        var bytes = new byte[28];
        BitConverter.GetBytes(1234u).CopyTo(bytes, 0);
        BitConverter.GetBytes(0.5f).CopyTo(bytes, 16);
        var packages = new[]
        {
            new BLEPackage("id1", "other", bytes), new BLEPackage("id2", "rot", bytes),
            new BLEPackage("id1", "rot", bytes.Take(19).ToArray()), new BLEPackage("id1", "raw", bytes.Take(27).ToArray()),
            new BLEPackage("id1", "ctl", new byte[] { 0x0D }), new BLEPackage("id1", "ctl", new byte[] { 0x0A, 10 }),
            new BLEPackage("id1", "rot", bytes.Take(20).ToArray()), new BLEPackage("id1", "raw", bytes), new BLEPackage("id1", "ctl", new byte[] { 0x0D, 42 }),
        };
        foreach (var package in packages)
        {
            Array.ForEach(parsers, p => p.Parse(package));
        }

        Assert.True(rotation.dataQueue.TryDequeue("Angleasy01", out var r) && r.w == 0.5f && r.timestamp == 1234);
        Assert.True(raw.dataQueue.TryDequeue("Angleasy01", out var g) && g.gyroX == 0.5f && g.timestamp == 1234);
        Assert.False(rotation.dataQueue.TryDequeue("Angleasy01", out _) || raw.dataQueue.TryDequeue("Angleasy01", out _));
        Assert.Equal(42, info.Power);
    }

    [Fact]
    public void ADeviceIsPairedToOneSegmentAtATime()
    {
        var data = ScriptableObject.CreateInstance<BodyDeviceData>();
        data.SetDeviceName(BodySegment.head, "A");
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
        var controller = FormatterServices.GetUninitializedObject(typeof(FetchDeviceInfoController));
        Assert.Equal(bulb, convert.Invoke(controller, new object[] { battery, status }));
    }
}
