/*
 * Serves one local TCP client at a time on a background thread, bound to the loopback address on
 * port 7001 unless another port is given. The listener thread accepts a client and reads its bytes
 * in chunks, raising OnReceivedMessage with each chunk decoded as ASCII. Once that stream ends or
 * fails, it accepts the next client. SendMessage writes to the most recently accepted client with
 * no framing, and AbortConnection stops the listener and aborts the thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CustomLog;
using UnityEngine;

public class TCPServer : IPCServer
{
    const string LOG_TAG = "[TCPServer] ";
    const int DEFAULT_PORT = 7001;

    public override event Action<string> OnReceivedMessage;

    TcpListener _tcpListener;
    /// <summary>
    /// Locked because it is assigned on the listener thread and read by AbortConnection on the
    /// caller's thread.
    /// </summary>
    TcpListener tcpListener 
    {
        get { lock (locker) { return _tcpListener; } }
        set { lock (locker) { _tcpListener = value; } }
    }

    object locker = new object();

    Thread tcpListenerThread;

    private int port;

    TcpClient connectedTcpClient;

    public TCPServer()
    {
        port = DEFAULT_PORT;
    }

    public TCPServer(int port)
    {
        this.port = port;
    }

    public override void Dispose()
    {
        AbortConnection();
    }

    public override bool isConnect => connectedTcpClient != null && connectedTcpClient.Connected;

    public override void CreateConnection()
    {
        tcpListenerThread = new Thread(new ThreadStart(ListenForIncomingRequests));
        tcpListenerThread.IsBackground = true;
        tcpListenerThread.Start();
    }

    public override void AbortConnection()
    {
        // Stopping the listener makes a pending AcceptTcpClient throw a SocketException, which the
        // outer catch in ListenForIncomingRequests logs.
        tcpListener.Stop();
        tcpListenerThread.Abort();
    }

    public override bool SendMessage(string message)
    {
        if (connectedTcpClient == null)
        {
            LoggerEx.LogInfo("Client has not connected");
            return false;
        }
        try
        {
            NetworkStream stream = connectedTcpClient.GetStream();
            if (stream.CanWrite)
            {
                // ASCII encoding turns any character outside 0 to 127 into '?'.
                byte[] serverMessageAsByteArray = Encoding.ASCII.GetBytes(message);

                stream.Write(serverMessageAsByteArray, 0, serverMessageAsByteArray.Length);
            }
        }
        catch (Exception socketException)
        {
            LoggerEx.LogInfo("Socket exception: " + socketException);
            return false;
        }
        return true;
    }

    public override bool SendMessage(byte[] data)
    {
        if (connectedTcpClient == null)
        {
            LoggerEx.LogInfo("Client has not connected");
            return false;
        }
        try
        {
            NetworkStream stream = connectedTcpClient.GetStream();
            if (stream.CanWrite)
            {
                stream.Write(data, 0, data.Length);
            }
        }
        catch (System.Exception e)
        {
            LoggerEx.LogInfo("Socket exception: " + e.Message);
            return false;
        }
        return true;
    }

    void ListenForIncomingRequests()
    {
        try
        {
            tcpListener = new TcpListener(IPAddress.Loopback, port);
            tcpListener.Start();
            LoggerEx.LogInfo("Server is listening");

            Byte[] bytes = new Byte[1024];
            while (true)
            {
                // The using blocks dispose the client and its stream when reading stops.
                // connectedTcpClient still refers to that client until the next accept replaces
                // it.
                using (connectedTcpClient = tcpListener.AcceptTcpClient())
                {
                    using (NetworkStream stream = connectedTcpClient.GetStream())
                    {
                        try
                        {
                            int length;
                            // Each Read returns whatever has arrived, up to 1024 bytes, so one
                            // sent message can span several events or several messages can share
                            // one. A return of 0 means the client closed.
                            while ((length = stream.Read(bytes, 0, bytes.Length)) != 0)
                            {
                                // Handle the received Data
                                var incomingData = new byte[length];
                                Array.Copy(bytes, 0, incomingData, 0, length);
                                string receivedMessage = Encoding.ASCII.GetString(incomingData);

                                // Raised on the listener thread, not on Unity's main thread.
                                OnReceivedMessage?.Invoke(receivedMessage);
                            }
                        }
                        catch (Exception e)
                        {
                            LoggerEx.LogInfo(LOG_TAG + "Reading Data Excpetion:" + e.Message);
                        }
                    }
                }
            }
        }
        catch (SocketException socketException)
        {
            LoggerEx.LogInfo("SocketException " + socketException.ToString());
        }
    }
}
