using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One ModelsManager built as ControllerCenter builds it, served by the real helper process with
/// two supported sensors and one other device around; Angleasy01 is paired to the left upper arm.
/// </summary>
public class HelperFixture : IDisposable
{
    public readonly ModelsManager Models;
    readonly Process helper;

    public HelperFixture()
    {
        UnityThread.initUnityThread(false);
        Models = new ModelsManager();
        var data = ScriptableObject.CreateInstance<BodyDeviceData>();
        data.SetDeviceName(BodySegment.leftUpperArm, "Angleasy01");
        Models.SetBodyDeviceData(data);
        Models.EnableAutoConnectDevice();

        var ready = new ManualResetEventSlim();
        helper = StartHelper("Angleasy01:80,Kapture02:55,Other03:40", line => { if (line == "Named Pipe Created") ready.Set(); });
        ready.Wait(10000);
        // The app's end takes the helper's connects on pool threads, shortly after.
        Thread.Sleep(200);
    }

    /// <summary>
    /// Runs the helper, built beside the tests in the same configuration (bin/<config>/net48),
    /// with those sensors around; each line it prints goes to output.
    /// </summary>
    public static Process StartHelper(string devices, Action<string> output)
    {
        var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        string dll = Path.Combine(bin.FullName, "../../../../../Zukunft/bin", bin.Parent.Name, "net10.0/Zukunft.dll");
        var start = new ProcessStartInfo("dotnet", '"' + Path.GetFullPath(dll) + '"') { UseShellExecute = false, RedirectStandardOutput = true };
        start.EnvironmentVariables["BLE_DEVICES"] = devices;
        var helper = Process.Start(start);
        helper.OutputDataReceived += (sender, e) => output(e.Data);
        helper.BeginOutputReadLine();
        return helper;
    }

    /// <summary>
    /// Runs frames until the condition holds or the time is up; returns the condition.
    /// </summary>
    public static bool Until(Func<bool> condition, double seconds = 10)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            EngineHost.Run(0.05);
        }
        return true;
    }

    /// <summary>
    /// A loopback port that nothing listens on now.
    /// </summary>
    public static int FreePort()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return port;
    }

    /// <summary>
    /// A client of the deploy server on that port, once it listens (null when it never does).
    /// </summary>
    public static TcpClient DeployClient(int port)
    {
        TcpClient client = null;
        Until(() => { try { client = new TcpClient("127.0.0.1", port); return true; } catch (SocketException) { return false; } }, 5);
        return client;
    }

    public void Dispose()
    {
        Models.StopUpdateSensorAndSegment();
        Models.Dispose();
        // The helper ends on its next write to the closed pipes; an idle one is killed.
        if (!helper.WaitForExit(3000))
        {
            helper.Kill();
        }
    }
}
