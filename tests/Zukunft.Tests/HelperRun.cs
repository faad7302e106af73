using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using Xunit;
using Zukunft;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Serves the helper's two pipes, as the app does, and runs the built helper against them.
/// </summary>
sealed class HelperRun : IDisposable
{
    public const string Service = "a55c1822-d988-4167-b1aa-967ba734ede6";
    readonly NamedPipeServerStream commands = new NamedPipeServerStream("zble_serverout", PipeDirection.Out);
    readonly NamedPipeServerStream events = new NamedPipeServerStream("zble_serverin", PipeDirection.In);
    readonly BlockingCollection<CommandObject> received = new BlockingCollection<CommandObject>();
    readonly StringBuilder output = new StringBuilder();
    readonly Process helper;

    /// <summary>
    /// The app's tests may serve the same pipe names at the same time; on Linux a pipe lives
    /// under TMPDIR (read at the first pipe), so these tests and their helpers keep theirs apart.
    /// </summary>
    [ModuleInitializer]
    internal static void KeepPipesApart()
    {
        string folder = Path.Combine(Path.GetTempPath(), "zukunft-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("TMPDIR", folder);
    }

    public HelperRun(string devices = "Angleasy01:80,Kapture02:55")
    {
        var start = new ProcessStartInfo("dotnet", typeof(CommandObject).Assembly.Location) { RedirectStandardOutput = true };
        start.Environment["BLE_DEVICES"] = devices;
        helper = Process.Start(start);
        helper.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        helper.BeginOutputReadLine();
        if (!commands.WaitForConnectionAsync().Wait(10000) || !events.WaitForConnectionAsync().Wait(10000))
        {
            Dispose();
            Assert.Fail("The helper did not connect: " + output);
        }
        new Thread(Read) { IsBackground = true }.Start();
    }

    public static string Char(int shortId) => $"a55c{shortId:x4}-d988-4167-b1aa-967ba734ede6";

    void Read()
    {
        try
        {
            var head = new byte[2];
            while (true)
            {
                events.ReadExactly(head);
                var body = new byte[head[0] * 256 + head[1]];
                events.ReadExactly(body);
                received.Add(JsonSerializer.Deserialize<CommandObject>(Encoding.Unicode.GetString(body)));
            }
        }
        catch (Exception)
        {
            received.CompleteAdding();
        }
    }

    public void SendFrame(string text)
    {
        byte[] body = Encoding.Unicode.GetBytes(text);
        commands.Write(new[] { (byte)(body.Length >> 8), (byte)body.Length });
        commands.Write(body);
        commands.Flush();
    }

    public void Send(string actionType, string deviceId = null, int characteristic = 0, params byte[] data)
    {
        SendFrame(new CommandBuilder().AddActionType(actionType).AddDeviceId(deviceId)
            .AddCharIds(characteristic == 0 ? null : new[] { Char(characteristic) }).AddData(data).Get());
    }

    /// <summary>
    /// The next event that matches, skipping others; null when none comes in time.
    /// </summary>
    public CommandObject Next(Func<CommandObject, bool> match, int ms = 5000)
    {
        DateTime until = DateTime.Now.AddMilliseconds(ms);
        while (received.TryTake(out CommandObject message, Math.Max(0, (int)(until - DateTime.Now).TotalMilliseconds)))
        {
            if (match(message))
            {
                return message;
            }
        }
        return null;
    }

    public CommandObject Next(string actionType, int ms = 5000) => Next(m => m.actionType == actionType, ms);

    public byte[] NextData(int characteristic) => Convert.FromBase64String(Next(m => m.actionType == "registered" && m.characteristicIds[0] == Char(characteristic)).data);

    public bool Printed(string line)
    {
        lock (output)
        {
            return output.ToString().Contains(line);
        }
    }

    /// <summary>
    /// Scans, connects the named device with the control, testing and rotation characteristics
    /// and returns its id once `connected` arrives.
    /// </summary>
    public string Connect(string name = "Kapture02")
    {
        Send("startscan");
        string id = Next(m => m.actionType == "founded" && m.args[0] == name).deviceId;
        SendFrame(new CommandBuilder().AddActionType("connect").AddDeviceId(id).AddServiceId(Service).AddCharIds(new[] { Char(1), Char(2), Char(4) }).Get());
        Assert.Equal(id, Next("connected")?.deviceId);
        return id;
    }

    /// <summary>
    /// Closes both pipes; true when the helper then ends.
    /// </summary>
    public bool Close()
    {
        commands.Dispose();
        events.Dispose();
        return helper.WaitForExit(5000);
    }

    public void Dispose()
    {
        commands.Dispose();
        events.Dispose();
        helper.Kill();
        helper.WaitForExit(5000);
    }
}
