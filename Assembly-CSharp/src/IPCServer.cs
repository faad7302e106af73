/*
 * Transport contract for the deploy link: open or close a connection, send bytes or text, report
 * the connection state and raise received messages.
 */
using System;

public abstract class IPCServer : IDisposable
{
    public abstract event Action<string> OnReceivedMessage;

    public abstract void CreateConnection();
    public abstract void AbortConnection();
    public abstract bool SendMessage(byte[] data);
    public abstract bool SendMessage(string message);
    public abstract bool isConnect { get; }

    public abstract void Dispose();
}
