/*
 * Streams the current body rotations to a connected IPC client from a background thread.
 * StartDeploy launches a loop that runs every interval milliseconds and, while the server reports
 * a connection, packs each segment's Euler angles into floats and sends them as raw bytes.
 * StopDeploy and Dispose abort that thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class IPCDeployHandler : IDisposable
{
    /// <summary>
    /// Milliseconds slept between frames. SetInterval takes effect at the next sleep.
    /// </summary>
    int interval = 20;
    IPCServer server;
    Dictionary<BodySegment, Quaternion> rotationBySegment;
    private Thread thread;

    public IPCDeployHandler(IPCServer server, Dictionary<BodySegment, Quaternion> rotationBySegment)
    {
        this.server = server;
        this.rotationBySegment = rotationBySegment;
    }

    public void Dispose()
    {
        StopDeploy();
    }

    public void SetInterval(int interval)
    {
        this.interval = interval;                                                                                   
    }

    public void StartDeploy()
    {
        thread = new Thread(new ThreadStart(DeployingData));
        thread.IsBackground = true;
        thread.Start();
    }

    public void StopDeploy()
    {
        thread?.Abort();
    }

    void DeployingData()
    {
        while (true)
        {
            if (server.isConnect)
            {

                // Three floats per dictionary key, in key order; with fewer keys than segments the
                // tail stays zero. With n segments the frame is 3n floats, sent as 12n bytes in
                // the machine's native float layout.
                float[] frame = new float[Enum.GetNames(typeof(BodySegment)).Length * 3];
                int segment_Index = 0;
                List<BodySegment> keys = new List<BodySegment>(rotationBySegment.Keys);

                foreach (var key in keys)
                {
                    var euler = rotationBySegment[key].eulerAngles;
                    frame[3 * segment_Index + 0] = euler.x;
                    frame[3 * segment_Index + 1] = euler.y;
                    frame[3 * segment_Index + 2] = euler.z;
                    segment_Index++;
                }

                byte[] byteArray = new byte[frame.Length * 4];
                System.Buffer.BlockCopy(frame, 0, byteArray, 0, byteArray.Length);

                server.SendMessage(byteArray);
            }
            Thread.Sleep(interval);
        }
    }
}
