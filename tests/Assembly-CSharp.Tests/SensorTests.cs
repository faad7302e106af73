using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static HelperFixture;

/// <summary>
/// The sensor side through ModelsManager and the helper, in order: found and connected, battery,
/// motion, deploy, power off.
/// </summary>
[TestCaseOrderer("ByNameOrderer", "Assembly-CSharp.Tests")]
public class SensorTests : IClassFixture<HelperFixture>
{
    static readonly string[] Sensors = { "Angleasy01", "Kapture02" };
    readonly HelperFixture f;

    public SensorTests(HelperFixture fixture)
    {
        f = fixture;
    }

    [Fact]
    public void A04_ScanFindsOnlyTheSensorsAndAutoConnectConnectsBoth()
    {
        f.Models.StartScanningDevice();
        Assert.True(Until(() => f.Connected.Count == 2 && f.Models.ConnectedList.Count == 2));
        Assert.Equal(Sensors, f.Found.OrderBy(n => n));
        Assert.Equal(Sensors, f.Models.ConnectedList.OrderBy(n => n));
        Assert.All(Sensors, n => Assert.Equal(DeviceInfo.ConnectStatus.connected, f.Models.GetDeviceStatus(n)));
    }

    [Fact]
    public void A06_BatteryRepliesReachEachSensor()
    {
        Assert.True(Until(() => f.Models.GetDeviceBattery("Angleasy01") == 80 && f.Models.GetDeviceBattery("Kapture02") == 55));
        Assert.Equal(-1, f.Models.GetDeviceBattery("Other03"));
    }

    [Fact]
    public void A07_RotationsTurnThePairedSegmentAndCalibrationMapsItToTheFront()
    {
        var rotations = f.Models.RotationBySegment;
        Assert.True(Until(() => rotations.ContainsKey(BodySegment.leftUpperArm)));
        var first = rotations[BodySegment.leftUpperArm];
        EngineHost.Run(0.5);
        var later = rotations[BodySegment.leftUpperArm];
        // The sensor turns about its z axis, which is the figure's vertical.
        Assert.True(Dot(first, later) < 0.999);
        Assert.True(Math.Abs(later.x) < 1e-3 && Math.Abs(later.z) < 1e-3);
        Assert.False(rotations.ContainsKey(BodySegment.head));

        var front = Quaternion.Euler(0, 90, 0);
        f.Models.SetFront(front);
        f.Models.Calibration_Front();
        f.Models.Calibration_Local();
        EngineHost.Run(0.1);
        Assert.True(Dot(rotations[BodySegment.leftUpperArm], front) > 0.99);
    }

    [Fact]
    public void A09_DeployStreamsEulerFramesToALoopbackClient()
    {
        int port = FreePort();
        f.Models.LocalRotationBySegment[BodySegment.leftHand] = Quaternion.Euler(0, 90, 0);
        f.Models.OpenIPCServer_TCP(port);
        using (var client = DeployClient(port))
        {
            var stream = client.GetStream();
            stream.ReadTimeout = 2000;
            var frames = new byte[96 * 10];
            Read(stream, frames, 0, 96);
            var watch = Stopwatch.StartNew();
            Read(stream, frames, 96, frames.Length - 96);
            Assert.InRange(watch.ElapsedMilliseconds, 150, 1000);
            Assert.True(f.Models.IsDeployPortConnect);
            // leftHand is the fifth segment: floats 12 to 14 of the last frame.
            Assert.Equal(90, BitConverter.ToSingle(frames, 96 * 9 + 13 * 4), 2);

            f.Models.CloseIPCServer();
            Thread.Sleep(100);
            while (client.Available > 0)
            {
                stream.Read(frames, 0, Math.Min(client.Available, frames.Length));
            }
            Thread.Sleep(200);
            Assert.Equal(0, client.Available);
        }
    }

    [Fact]
    public void A10_PowerOffEmptiesTheListAndTheSensorsDisconnect()
    {
        f.Models.PowerOff();
        Assert.Empty(f.Models.ConnectedList);
        Assert.True(Until(() => f.Disconnected.Count == 2));
        Assert.Equal(Sensors, f.Disconnected.OrderBy(n => n));
    }

    static double Dot(Quaternion a, Quaternion b) => Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);

    static void Read(System.IO.Stream stream, byte[] buffer, int offset, int count)
    {
        for (int n = 0; n < count; n += stream.Read(buffer, offset + n, count - n))
        {
        }
    }
}
