/*
 * Drives the built helper end to end through HelperRun: each test sends framed JSON commands and
 * waits, with timeouts, for matching events from the event pipe. A null from Next means nothing
 * matching arrived in time, so the Assert.Null checks prove silence.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>
/// Helper jobs H1-H7, each through the running helper and the pipes it is served.
/// </summary>
public class HelperJobTests
{
    [Fact]
    public void H1_LoopsOverCommandsUntilThePipesClose()
    {
        using var run = new HelperRun();
        run.Send("startscan");
        Assert.NotNull(run.Next("founded"));
        Assert.True(run.Close());
    }

    [Fact]
    public void H2_StartScanAnnouncesEachDeviceByName()
    {
        using var run = new HelperRun("Angleasy01:80,Kapture02:55,Other03:40");
        run.Send("startscan");
        // The founded order is not fixed, so names are sorted before comparing; a missing event
        // yields null and fails the comparison.
        var names = Enumerable.Range(0, 3).Select(_ => run.Next("founded")?.args.Single()).OrderBy(n => n);
        Assert.Equal(new[] { "Angleasy01", "Kapture02", "Other03" }, names);
        Assert.Null(run.Next("founded", 500));
    }

    [Fact]
    public void H3_StopScanIsNotRestarted()
    {
        using var run = new HelperRun();
        run.Send("startscan");
        Assert.NotNull(run.Next("founded"));
        Assert.NotNull(run.Next("founded"));
        run.Send("stopscan");
        // A restarted watcher would announce both devices again.
        Assert.Null(run.Next("founded", 1000));
    }

    [Fact]
    public void H4_ConnectGivesConnected()
    {
        using var run = new HelperRun();
        run.Connect();
    }

    [Fact]
    public void H5_RotationNotificationsGoOutAsRegistered()
    {
        using var run = new HelperRun();
        run.Connect();
        // Eleven packets give ten intervals; their first four bytes read as a UInt32 must grow by
        // 150 to 500, and a decrease wraps the unsigned difference and fails.
        var packets = Enumerable.Range(0, 11).Select(_ => run.NextData(4)).ToList();
        Assert.All(packets, p => Assert.Equal(20, p.Length));
        Assert.InRange(BitConverter.ToUInt32(packets[10]) - BitConverter.ToUInt32(packets[0]), 150u, 500u);
    }

    [Fact]
    public void H6_WritesReachTheDevice()
    {
        using var run = new HelperRun();
        string id = run.Connect();
        run.Send("writedata", id, 1, 0x0D, 0x00);
        // The second byte is the 55 that the default device list pairs with Kapture02, the device
        // Connect picks.
        Assert.Equal(new byte[] { 0x0D, 55 }, run.NextData(1));
        run.Send("writedata", id, 2, 0x0A, 0xF1, 0x00);
        // Rotation notifications keep arriving, so registered events are skipped; the two end
        // events may come in either order.
        var ends = Enumerable.Range(0, 2).Select(_ => run.Next(m => m.actionType != "registered")).ToList();
        Assert.Equal(new[] { "disconnected", "removed" }, ends.Select(m => m?.actionType).OrderBy(a => a));
        Assert.All(ends, m => Assert.Equal(id, m.deviceId));
    }

    [Fact]
    public void H7_NonJsonIsReportedAndTheLoopGoesOn()
    {
        using var run = new HelperRun();
        run.SendFrame("not json");
        run.Send("startscan");
        Assert.NotNull(run.Next("founded"));
        Assert.True(SpinWait.SpinUntil(() => run.Printed("Message format is not json"), 5000));
    }
}
