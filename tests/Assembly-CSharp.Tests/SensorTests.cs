using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static HelperFixture;

/// <summary>
/// What only the model level shows, through ModelsManager and the helper: calibration's mapping of
/// the pose, the raw 6DOF samples, and the deploy frames' timing and content.
/// </summary>
[TestCaseOrderer("ByNameOrderer", "Assembly-CSharp.Tests")]
public class SensorTests : IClassFixture<HelperFixture>
{
    readonly HelperFixture f;

    public SensorTests(HelperFixture fixture)
    {
        f = fixture;
    }

    [Fact]
    public void A07_RotationsTurnThePairedSegmentAndCalibrationMapsItToTheFront()
    {
        f.Models.StartScanningDevice();
        var rotations = f.Models.RotationBySegment;
        Assert.True(Until(() => rotations.ContainsKey(BodySegment.leftUpperArm)));
        var first = rotations[BodySegment.leftUpperArm];
        EngineHost.Run(0.5);
        var later = rotations[BodySegment.leftUpperArm];
        // The sensor turns about its z axis, which is the figure's vertical.
        Assert.True(Dot(first, later) < 0.999);
        Assert.True(Math.Abs(later.x) < 1e-3 && Math.Abs(later.z) < 1e-3);
        Assert.False(rotations.ContainsKey(BodySegment.head));
        // The raw 6DOF characteristic is subscribed too, and its samples are queued by name.
        var sensors = (SensorHandler_new)typeof(ModelsManager).GetField("sensorHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f.Models);
        Bluetooth.Raw6DOF raw = default;
        Assert.True(Until(() => sensors.RawDataQueue.TryDequeue("Angleasy01", out raw)));
        Assert.Equal(30, raw.gyroZ);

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
            // A message sent once the client has gone fails without throwing.
            var server = (IPCServer)typeof(ModelsManager).GetField("ipcServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f.Models);
            Assert.False(server.SendMessage("x"));
        }
    }

    static double Dot(Quaternion a, Quaternion b) => Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);

    static void Read(System.IO.Stream stream, byte[] buffer, int offset, int count)
    {
        for (int n = 0; n < count; n += stream.Read(buffer, offset + n, count - n))
        {
        }
    }
}
